// The entry point, in place of the Unity host. It builds the scenes that the scripts name, as
// their Unity scenes would hold them, and runs the stand-in engine's player loop on the text screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game {
    public static void Main() {
        Begin();
        // Run reads standard input until it ends, settling frames and printing the screen before
        // each line; a typed number clicks that button.
        PlayerLoop.Run(Console.In, Console.Out);
    }

    public static void Begin() {
        // Each builder runs in SceneManager.Load on the frame after LoadScene names it; a name
        // with no entry here throws from the dictionary lookup.
        SceneManager.scenes["title"] = Title;
        SceneManager.scenes["main"] = MainScene;
        SceneManager.scenes["outro_win"] = () => Screen("You walk on at dawn, humming, something more than a machine.", "Back to title", "title");
        SceneManager.scenes["outro_lose"] = () => Screen("Your battery runs dry, and your eye goes dark for good.", "Back to title", "title");
        // Boot destroys every root object, kept ones included, and clears coroutines, so calling
        // Begin again, as each test does, starts from an empty world; the title itself is built on
        // the next frame.
        PlayerLoop.Boot("title");
    }

    static void Title() {
        // A null parent makes the music a root object; Load keeps only root objects marked by
        // DontDestroyOnLoad, so a node nested under the canvas would be destroyed with it.
        var music = Node<Music>("music", null);
        music.tracks = new List<MusicTrack>();
        for (var i = 1; i <= 2; i++) {
            var track = Node<MusicTrack>("track " + i, music.transform);
            track.source = track.gameObject.AddComponent<AudioSource>();
            music.tracks.Add(track);
        }
        Screen("A little robot in a broken world.", "Start", "main");
    }

    /// <summary>A line of text and a button that loads the next scene once its after-event has played.</summary>
    static void Screen(string line, string button, string level) {
        // The canvas is a root object and the label is added before the button, so the line prints
        // above the numbered button.
        var canvas = new GameObject("canvas").transform;
        Label(line, canvas);
        // The loader holds no Text, Button or AudioSource, so it adds nothing to the screen.
        var load = Node<LoadLevelOnClick>("loader", canvas);
        load.levelToLoad = level;
        load.eventDuration = 0.5f;
        load.afterEvent = new UnityEvent();
        var start = Button(button, canvas, load.Clicked);
        // Once the after-event fires, the button is inactive, so Draw skips it and gives it no
        // number.
        load.afterEvent.AddListener(() => start.gameObject.SetActive(false));
    }

    static void MainScene() {
        var canvas = new GameObject("canvas").transform;
        var prefabs = new GameObject("prefabs");
        // Tree skips inactive objects, so the templates kept under this object are neither drawn
        // nor sent Awake or Update.
        prefabs.SetActive(false);
        var inky = Node<Inky>("inky", canvas);
        inky.humanityLabel = Label("", canvas);
        inky.batteryLabel = Label("", canvas);
        // The story's JSON comes from a resource embedded in this assembly; Set is needed because
        // inkJSONAsset and the three fields after it are not public.
        Set(inky, "inkJSONAsset", new TextAsset(new StreamReader(typeof(Game).Assembly.GetManifestResourceStream("story.json")).ReadToEnd()));
        Set(inky, "uiRoot", Node<RectTransform>("story", canvas));
        Set(inky, "textPrefab", Label("", prefabs.transform));
        Set(inky, "buttonPrefab", Button("", prefabs.transform, null));
        // Knot marks a knot as a starter when it names no attribute. Here junkyard (weight 2) and
        // library (weight 1) are starters, and music_box and kindness_path each belong to one
        // attribute.
        inky.knots = new List<KnotDeckData> { Knot("junkyard", 2, null), Knot("library", 1, null), Knot("music_box", 1, "music"), Knot("kindness_path", 1, "kindness") };
        inky.attributes = new[] { ("Scrap", "scrap"), ("Code", "code"), ("Music", "music"), ("Kindness", "kindness") }
            .Select(a => new AttributeData { name = a.Item1, key = a.Item2 }).ToList();
        inky.recipes = new List<RecipeData> { Recipe("music", "scrap", "code"), Recipe("kindness", "music", "scrap") };

        var segway = inky.segwayView = Node<SegwayView>("segway", canvas);
        segway.storyTextLabel = Label("", segway.transform);
        // GetComponentInChildren looks at the button's own object first; that object holds no
        // Text, so the result is the label child that Button added.
        segway.storyButton = Button("Continue", segway.transform, segway.Continue).GetComponentInChildren<Text>();
        segway.craftButton = Button("Craft", segway.transform, segway.GotoCrafting).gameObject;

        var crafting = inky.attributeUI = Node<AttributeUI>("crafting", canvas);
        Label("Pick an attribute for each slot, then craft them together.", crafting.transform);
        crafting.ingredientViews = new List<CraftIngredientView> { Slot(crafting.transform, prefabs.transform), Slot(crafting.transform, prefabs.transform) };
        crafting.outputView = new GameObject("output");
        crafting.outputView.transform.SetParent(crafting.transform, false);
        crafting.outputText = Label("", crafting.outputView.transform);
        Button("Craft", crafting.transform, crafting.Craft);
        Button("Back", crafting.transform, crafting.GotoStory);

        inky.modalContainer = Node<RectTransform>("modals", canvas);
        var changed = inky.attributeChangedPrefab = Node<AttributeChangedView>("attribute changed", prefabs.transform);
        changed.label = Label("", changed.transform);
        Button("OK", changed.transform, changed.onClose);
        var found = inky.newRecipePrefab = Node<NewRecipeView>("new recipe", prefabs.transform);
        found.label = Label("", found.transform);
        Button("Continue", found.transform, found.Continue);
    }

    /// <summary>
    /// Builds one ingredient slot with a list area, an entry template kept under the inactive
    /// prefabs, and a selected view that shows the chosen attribute.
    /// </summary>
    static CraftIngredientView Slot(Transform crafting, Transform prefabs) {
        var slot = Node<CraftIngredientView>("slot", crafting);
        Label("Slot:", slot.transform);
        slot.listContainer = Node<RectTransform>("list", slot.transform);
        slot.listViewPrefab = Node<AttributeView>("attribute", prefabs);
        slot.listViewPrefab.label = Label("", slot.listViewPrefab.transform);
        // The template's click calls its own OnSelect. Instantiate rebinds that listener to each
        // copy, so each list entry selects itself.
        slot.listViewPrefab.gameObject.AddComponent<Button>().onClick.AddListener(slot.listViewPrefab.OnSelect);
        slot.selectedIngredientView = new GameObject("selected");
        slot.selectedIngredientView.transform.SetParent(slot.transform, false);
        Label("Selected:", slot.selectedIngredientView.transform);
        slot.selectedAttributeView = Node<AttributeView>("selected attribute", slot.selectedIngredientView.transform);
        slot.selectedAttributeView.label = Label("", slot.selectedAttributeView.transform);
        return slot;
    }

    static KnotDeckData Knot(string path, float probability, string attribute) =>
        new KnotDeckData { knotPath = path, probability = probability, starterKnot = attribute == null, attribute = attribute };

    /// <summary>
    /// Each key becomes an ingredient of quantity 1, so Recipe("kindness", "music", "scrap") needs
    /// one music and one scrap.
    /// </summary>
    static RecipeData Recipe(string attributeName, params string[] keys) =>
        new RecipeData { attributeName = attributeName, ingredients = keys.Select(k => new IngredientData { attribute = k, quantity = 1 }).ToArray() };

    /// <summary>A new object under the parent, or at the scene's root, holding a T.</summary>
    static T Node<T>(string name, Transform parent) where T : Component, new() {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // Every GameObject already starts with a RectTransform as its first component, which is
        // what transform returns. A second one added here would never be the one transform
        // returns.
        return typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    static Text Label(string text, Transform parent) {
        var label = Node<Text>("text", parent);
        label.text = text;
        return label;
    }

    static Button Button(string label, Transform parent, UnityAction onClick) {
        // The button is named after its label and gets the label as a Text child, which Draw joins
        // into its "[n] label" line.
        var button = Node<Button>(label, parent);
        Label(label, button.transform);
        if (onClick != null) {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>Sets a private [SerializeField] field, as the engine's deserialisation does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
