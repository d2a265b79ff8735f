using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example's own scenes through the stand-in engine's player loop, as a player would.</summary>
public class GameTests {
    /// <summary>
    /// FindObjectOfType searches only active objects, in hierarchy order; before the main scene
    /// loads it finds nothing and gives null.
    /// </summary>
    static Inky inky => (Inky)Object.FindObjectOfType(typeof(Inky));

    static string screen => PlayerLoop.Screen();

    /// <summary>Types the number of the nth button with this label.</summary>
    static void Press(string label, int nth = 0) =>
        PlayerLoop.Run(new StringReader(Regex.Matches(screen, @"\[(\d+)\] " + Regex.Escape(label))[nth].Groups[1].Value + "\n"), TextWriter.Null);

    static void Play(params string[] labels) => labels.ToList().ForEach(label => Press(label));

    static void StartGame() {
        Game.Begin();
        // Runs the frames that load the title requested by Boot, so its Start button is on screen
        // before Press reads it.
        PlayerLoop.Settle();
        Press("Start");
    }

    /// <summary>Two searches, then crafting opens holding two Scrap and two Code.</summary>
    static void OpenCrafting() {
        StartGame();
        Play("Search", "Continue", "Search", "Craft");
    }

    [Fact]
    public void StartLoadsTheStory() {
        StartGame();
        Assert.Contains("Humanity Discovered: 0/2", screen);
    }

    [Fact]
    public void StoryShowsAStarterKnotAndAChoiceContinuesIt() {
        StartGame();
        // The starter knot's text comes first, and its two choices are the first numbered buttons.
        Assert.Matches("(junkyard|library).*\n\\[1\\] Search\n\\[2\\] Rest", screen);
        Press("Rest");
        Assert.Matches("You sit still|You plug into the terminal", screen);
    }

    [Fact]
    public void AttributeChangesShowInOnePopupThatCloses() {
        StartGame();
        Press("Search");
        Assert.Contains("Scrap <color=green>+1</color>\nCode <color=green>+1</color>\nBattery Level <color=red>-1</color>", screen);
        Assert.Equal(new[] { "Scrap", "Code" }, inky.playerAttributes.Select(a => a.name));
        Press("OK");
        // With the story's choices as [1] and [2], the popup's button was [3]; after closing, that
        // line is gone.
        Assert.DoesNotContain("[3] OK", screen);
    }

    [Fact]
    public void BatteryShowsItsLevelAndLosesAtZero() {
        StartGame();
        Assert.Contains("Battery:4", screen);
        Play("Rest", "Continue", "Search");
        Assert.Contains("Battery:4", screen);
        Play("Continue", "Search", "Continue", "Search", "Continue", "Search", "Continue");
        Assert.Contains("[1] Search", screen);
        Press("Search");
        Assert.Contains("Your battery runs dry", screen);
    }

    [Fact]
    public void SegwayShowsTheLastLineThenDealsOrCrafts() {
        StartGame();
        Press("Search");
        Assert.Matches("(You dig a coil|Behind the terminal).*\n\\[1\\] Continue\n\\[2\\] Craft", screen);
        Press("Continue");
        Assert.Contains("[1] Search", screen);
        Play("Search", "Craft");
        Assert.Contains("Pick an attribute", screen);
        Assert.DoesNotContain("Continue", screen);
    }

    [Fact]
    public void CraftingAWrongPairFindsNothingAndConsumesIt() {
        OpenCrafting();
        // Each slot lists every held attribute with its count, and the numbering runs on across
        // both slots.
        Assert.Contains("Slot:\n[1] Scrap : 2\n[2] Code : 2\nSlot:\n[3] Scrap : 2\n[4] Code : 2", screen);
        Press("Scrap");
        Assert.DoesNotContain("???", screen);
        Press("Scrap", 1);
        Assert.Contains("???", screen);
        Press("Craft");
        // The output lists each slot's consumed ingredient, then the result, and the selected
        // views are hidden again.
        Assert.Contains("Scrap - 1\nScrap - 1\nNothing found.", screen);
        Assert.DoesNotContain("Selected:", screen);
        Assert.DoesNotContain("???", screen);
        Press("Back");
        Assert.Contains("[1] Search", screen);
        // One Scrap held in both slots is consumed once.
        Play("Search", "Craft", "Scrap");
        Press("Scrap", 1);
        Press("Craft");
        Assert.Equal(0, inky.attributeMap["scrap"].quantity);
    }

    [Fact]
    public void ASelectionSurvivesARefreshWhileHeld() {
        OpenCrafting();
        Play("Code", "Back", "Search", "Craft");
        Assert.Contains("Selected:\nCode : 1", screen);
    }

    [Fact]
    public void CraftingWithNothingSelectedFindsNothingAndKeepsAll() {
        OpenCrafting();
        Press("Craft");
        Assert.Contains("\nNothing found.", screen);
        Assert.Contains("[1] Scrap : 2\n[2] Code : 2", screen);
    }

    [Fact]
    public void AFirstCraftOpensItsPathAndCountsHumanity() {
        OpenCrafting();
        Play("Scrap");
        Press("Code", 1);
        Assert.Contains("???", screen);
        Press("Craft");
        Assert.Contains("You've found a path of <color=blue>Music</color> to explore.", screen);
        Assert.Contains("Humanity Discovered: 1/2", screen);
        Press("Continue");
        Assert.Contains("Your scrap and code hum a tune", screen);
    }

    [Fact]
    public void FindingEveryPathWinsAndMusicFollowsIt() {
        OpenCrafting();
        var music = Music.singleton;
        // The first track is near full volume before any path is found; after the music path, the
        // second one is.
        Assert.True(music.tracks[0].source.volume > 0.9f);
        Play("Scrap");
        Press("Code", 1);
        Play("Craft", "Continue", "Play it for the bird", "Craft", "Music");
        Assert.True(music.tracks[1].source.volume > 0.9f);
        Press("Scrap", 1);
        Play("Craft", "Continue", "Stay with them");
        // Once every path is found, no Craft button remains.
        Assert.DoesNotContain("Craft", screen);
        Press("Something feels different...");
        Assert.Contains("You walk on at dawn", screen);
        Play("Back to title");
        Assert.Contains("[1] Start", screen);
        // Going back to the title keeps the same Music, and although Title builds another music
        // node, the screen shows track 1 only once.
        Assert.Same(music, Music.singleton);
        Assert.True(music.tracks[0].source.volume > 0.6f);
        Assert.Single(Regex.Matches(screen, "track 1"));
    }

    [Fact]
    public void RecipesMatchTheFirstInListOrderWithExtrasAllowed() {
        StartGame();
        AttributeData Held(string key, int quantity) => new AttributeData { key = key, quantity = quantity };
        // Music is first in the list and wins here, even though kindness also matches these three,
        // and the extra held ingredient does not stop the match.
        Assert.Equal("music", inky.getRecipeForIngredients(new List<AttributeData> { Held("music", 1), Held("code", 1), Held("scrap", 1) }).attributeName);
        // Two scrap cover kindness's single scrap, while music lacks its code.
        Assert.Equal("kindness", inky.getRecipeForIngredients(new List<AttributeData> { Held("music", 1), Held("scrap", 2) }).attributeName);
        // A held quantity of zero does not count toward music's ingredient, so nothing matches.
        Assert.Null(inky.getRecipeForIngredients(new List<AttributeData> { Held("music", 0), Held("scrap", 1) }));
        Assert.Null(inky.getRecipeForIngredients(new List<AttributeData> { Held("code", 1), Held("code", 1) }));
    }

    [Fact]
    public void AKnotOfWeightZeroIsNeverDealt() {
        Game.Begin();
        var main = SceneManager.scenes["main"];
        // The wrapped builder sets junkyard's weight to zero after the scene is built, so each of
        // the six rounds must deal library, the other starter.
        SceneManager.scenes["main"] = () => { main(); inky.knots[0].probability = 0; };
        PlayerLoop.Settle();
        Press("Start");
        for (var i = 0; i < 6; i++) {
            Assert.Contains("A terminal in the ruined library", screen);
            Play("Rest", "Continue");
        }
    }
}
