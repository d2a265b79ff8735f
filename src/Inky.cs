/*
 * Runs the ink story and the game state around it. Story variables for battery and each attribute
 * are watched, and changes are collected into a text buffer and a dirty flag. Update turns these
 * into one popup and one crafting refresh per frame. Starter knots form the deck and are dealt by
 * weighted chance. Discovering a recipe adds its attribute's knot to the deck and counts toward
 * humanity. Running out of choices opens the segway view, which either deals the next arc or wins
 * the game.
 */
using Ink.Runtime;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Inky : MonoBehaviour {
    [SerializeField]
    private TextAsset inkJSONAsset = null;
    private Story story;

    [SerializeField]
    private RectTransform uiRoot = null;
    [SerializeField]
    private UnityEngine.UI.Text textPrefab = null;
    [SerializeField]
    private UnityEngine.UI.Button buttonPrefab = null;

    public List<KnotDeckData> knots;
    public Dictionary<string, KnotDeckData> knotMap = new Dictionary<string, KnotDeckData>();
    public List<AttributeData> attributes = new List<AttributeData>();
    public Dictionary<string, AttributeData> attributeMap = new Dictionary<string, AttributeData>();
    [System.NonSerialized]
    public List<AttributeData> playerAttributes = new List<AttributeData>();
    public List<RecipeData> recipes = new List<RecipeData>();
    public AttributeUI attributeUI;
    public RectTransform modalContainer;
    public AttributeChangedView attributeChangedPrefab;
    public NewRecipeView newRecipePrefab;
    public SegwayView segwayView;
    private List<KnotDeckData> deck = new List<KnotDeckData>();
    private List<Transform> uiElements = new List<Transform>();

    public UnityEngine.UI.Text humanityLabel;
    public int humanityDiscovered = 0;
    public int maxHuman = 0;
    public UnityEngine.UI.Text batteryLabel;
    private int batteryLevel = 0;

    private bool _dirty = true;
    /// <summary>
    /// Collects change messages until Update shows them as one popup.
    /// </summary>
    private string attributeChanges = string.Empty;

    void Awake() {
        attributeUI.Init(this);
        attributeUI.Hide();
        segwayView.Init(this);
        StartStory();
        updateHumanityLabel();
    }

    void StartStory() {
        story = new Story(inkJSONAsset.text);
        batteryLevel = (int)story.variablesState["battery"];
        updateBatteryLevel();
        story.ObserveVariable("battery", onBatteryChange);
        // Each attribute's ink variable shares its key, so the same key drives attributeMap and
        // the observer name.
        foreach (var attribute in attributes) {
            attributeMap[attribute.key] = attribute;
            updatePlayerAttribute(attribute);
            story.ObserveVariable(attribute.key, onAttributeChange);
        }
        foreach (var knot in knots) {
            if (knot.starterKnot) {
                deck.Add(knot);
            } else {
                // Every non-starter knot is a discoverable path for one attribute, so their count
                // is the humanity total.
                knotMap[knot.attribute] = knot;
                maxHuman++;
            }
        }
        getKnotFromDeck();
        RefreshView();
    }

    /// <summary>
    /// Picks a knot by weight. For probabilities 1 and 3, total is 4; a roll of 2.5 passes the
    /// first bound 1 and falls under 4, so the second knot plays. With an empty deck the total is
    /// 0, so no knot is picked.
    /// </summary>
    private void getKnotFromDeck() {
        float total = 0f;
        foreach (var kdd in deck) {
            total += kdd.probability;
        }
        float rand = Random.Range(0f, total);
        float runningTotal = 0f;
        foreach (var kdd in deck) {
            runningTotal += kdd.probability;
            if (rand < runningTotal) {
                Debug.Log("[Inky] playing:" + kdd.knotPath);
                // The current flow is ended before jumping so the new knot starts cleanly.
                story.state.ForceEnd();
                story.ChoosePathString(kdd.knotPath);
                return;
            }
        }
        Debug.Log("[Inky] rolled for knot...and got nothin'!");
    }

    public void nextArc() {
        Debug.Log("[Inky] Next Arc!");

        // deal from the deck
        getKnotFromDeck();

        RefreshView();
    }

    public void Play(KnotDeckData kdd) {
        Debug.Log("play:" + kdd.knotPath);
        story.state.ForceEnd();
        story.ChoosePathString(kdd.knotPath);
        RefreshView();
    }

    /// <summary>
    /// Compares the story's new value with the cached quantity to get the change. For 3 dropping to
    /// 1 the line reads "&lt;color=red&gt;-2"; the minus comes from the number itself.
    /// </summary>
    private void onAttributeChange(string name, object newValue) {
        var quantity = (int)newValue;
        var attribute = attributeMap[name];
        var change = quantity - attribute.quantity;
        if (change != 0) {
            Debug.Log("[Inky] onAttributeChange:" + name + " = " + quantity);
            attributeChanges += attribute.name + " " + ((change > 0) ? "<color=green>+" : "<color=red>") + change + "</color>\n";
        }
        attribute.quantity = quantity;
        updatePlayerAttribute(attribute);
    }

    private void onBatteryChange(string name, object newValue) {
        var change = ((int)newValue) - batteryLevel;
        batteryLevel = (int)newValue;
        updateBatteryLevel();
        // Losing still lets the battery message below be queued.
        if (batteryLevel <= 0) {
            loseGame();
        }
        attributeChange("Battery Level " + ((change > 0) ? "<color=green>+" : "<color=red>") + change + "</color>");
    }

    /// <summary>
    /// Called on every change so the player list follows the quantity; setting the dirty flag makes
    /// Update rebuild the crafting lists.
    /// </summary>
    private void updatePlayerAttribute(AttributeData data) {
        if (data.quantity > 0) {
            if (!playerAttributes.Contains(data)) {
                playerAttributes.Add(data);
            }
        } else {
            playerAttributes.Remove(data);
        }
        _dirty = true;
    }

    void RefreshView() {
        // Remove all the UI on screen
        RemoveChildren();

        // Keeps the last line read, which becomes the segway text when no choices remain.
        string text = string.Empty;
        // Read all the content until we can't continue any more
        while (story.canContinue) {
            // Continue gets the next line of the story
            text = story.Continue().Trim();
            // This time, it will always be a single line
            CreateContentView(text);
        }

        // Display all the choices, if there are any!
        if (story.currentChoices.Count > 0) {
            for (int i = 0; i < story.currentChoices.Count; i++) {
                // Declared inside the loop so each button's listener captures its own choice.
                Choice choice = story.currentChoices[i];
                var button = CreateChoiceView(choice.text.Trim());
                button.onClick.AddListener(() => OnClickChoiceButton(choice));
            }
        } else {
            Debug.Log("No Choices!!");
            // With no choices the story text is cleared and the segway view takes over.
            RemoveChildren();
            showSegway(text);
        }
    }

    void OnClickChoiceButton(Choice choice) {
        story.ChooseChoiceIndex(choice.index);
        RefreshView();
    }

    void CreateContentView(string text) {
        var storyText = Instantiate(textPrefab);
        storyText.text = text;
        storyText.transform.SetParent(uiRoot, false);
        uiElements.Add(storyText.transform);
    }

    UnityEngine.UI.Button CreateChoiceView(string text) {
        // Creates the button from a prefab
        var choice = Instantiate(buttonPrefab);
        uiElements.Add(choice.transform);
        choice.transform.SetParent(uiRoot, false);

        // Gets the text from the button prefab
        var choiceText = choice.GetComponentInChildren<UnityEngine.UI.Text>();
        choiceText.text = text;

        return choice;
    }

    // Destroys all the story and choice views created so far
    void RemoveChildren() {
        foreach (var element in uiElements) {
            Destroy(element.gameObject);
        }
        uiElements.Clear();
    }

    void Update() {
        if (_dirty) {
            // The flag is cleared first so changes made during the refresh mark it dirty again.
            _dirty = false;
            refreshUI();
        }
        if (attributeChanges != string.Empty) {
            showAttributeChangedView();
            attributeChanges = string.Empty;
        }
    }

    void showAttributeChangedView() {
        var acv = Instantiate<AttributeChangedView>(attributeChangedPrefab);
        acv.Init(attributeChanges);
        acv.transform.SetParent(modalContainer, false);
    }

    void showSegway(string storyText) {
        segwayView.Show(storyText, humanityDiscovered == maxHuman);
    }

    void refreshUI() {
        attributeUI.refreshUI();
    }

    public void showCrafting() {
        attributeUI.Show();
    }

    /// <summary>
    /// Returns the first recipe, in list order, whose every ingredient matches a selected attribute
    /// by key with at least the needed quantity held. Extra selected attributes do not stop a
    /// match.
    /// </summary>
    public RecipeData getRecipeForIngredients(List<AttributeData> ingredients) {
        foreach (var recipe in recipes) {
            var success = true;
            foreach (var ri in recipe.ingredients) {
                var foundIt = false;
                foreach (var i in ingredients) {
                    if (ri.attribute == i.key && ri.quantity <= i.quantity) {
                        foundIt = true;
                        break;
                    }
                }
                if (!foundIt) {
                    // we needed it but it wasn't there
                    success = false;
                }
            }

            if (success) {
                return recipe;
            }
        }
        return null;
    }

    public void consumeIngredient(AttributeData data) {
        // Both slots may hold the same attribute, so there may be none left for the second.
        if (data.quantity <= 0) {
            return;
        }
        attributeChanges += data.name + " - 1\n";
        // The local count is lowered before the ink variable is written, so onAttributeChange, if
        // notified, sees no difference and logs nothing more.
        data.quantity--;
        story.variablesState[data.key] = data.quantity;
    }

    public void attributeChange(string message) {
        attributeChanges += message + "\n";
        _dirty = true;
    }

    /// <summary>
    /// As in consumeIngredient, the cached quantity is raised before writing to the story so no
    /// second change line is logged.
    /// </summary>
    public void craftRecipe(RecipeData recipe) {
        var attribute = attributeMap[recipe.attributeName];
        attribute.quantity++;
        story.variablesState[attribute.key] = attribute.quantity;
        attributeChange(attribute.name + " +1");
        _dirty = true;
    }

    public void newRecipeFound(RecipeData recipe) {
        Debug.Log("new recipe:" + recipe);
        var nrv = Instantiate<NewRecipeView>(newRecipePrefab);
        // The attribute must have a non-starter knot, otherwise the map lookup throws.
        var kdd = knotMap[recipe.attributeName];
        // From now on this knot can be dealt by later arcs.
        deck.Add(kdd);
        nrv.Init(this, kdd);
        nrv.transform.SetParent(modalContainer, false);
        humanityDiscovered++;
        updateHumanityLabel();
    }

    private void updateHumanityLabel() {
        humanityLabel.text = "Humanity Discovered: " + humanityDiscovered + "/" + maxHuman;
    }

    private void updateBatteryLevel() {
        batteryLabel.text = "Battery:" + batteryLevel;
    }

    public void winGame() {
        SceneManager.LoadScene("outro_win");
    }

    private void loseGame() {
        SceneManager.LoadScene("outro_lose");
    }
}
