/*
 * Drives the crafting screen. Each ingredient slot reports a selection to onIngredientSelected,
 * which gathers every slot's choice and previews the matching recipe's output or "???". Craft then
 * spends one unit of each gathered ingredient through Inky and, when a recipe matches, adds its
 * attribute. Craft relies on the list built by the last complete selection, so a selection must
 * come first.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AttributeData {
    public string name;
    public string key;
    public int quantity;
}

public class AttributeUI : UIView {
    private Inky inky;

    public List<CraftIngredientView> ingredientViews;
    private List<AttributeData> ingredients = new List<AttributeData>();
    public UnityEngine.UI.Text outputText;
    public GameObject outputView;

    /// <summary>
    /// The screen and its output panel start hidden. Each slot gets this view as its parent, so
    /// slots can report selections back.
    /// </summary>
    public void Init(Inky i) {
        anim = GetComponent<Animator>();

        inky = i;
        foreach (var icv in ingredientViews) {
            icv.Init(this, inky);
        }
        gameObject.SetActive(false);
        outputView.SetActive(false);
    }

    public void refreshUI() {
        foreach (var icv in ingredientViews) {
            icv.refreshUI();
        }
    }

    public override void Show() {
        base.Show();
        refreshUI();
    }

    public void GotoStory() {
        Hide();
        inky.nextArc();
    }

    /// <summary>
    /// If any slot is still empty, this returns with the output hidden and the ingredient list
    /// holding only the slots before it.
    /// </summary>
    public void onIngredientSelected() {
        ingredients.Clear();
        outputView.SetActive(false);
        foreach (var icv in ingredientViews) {
            if (icv.selectedAttribute == null) {
                return;
            }
            ingredients.Add(icv.selectedAttribute);
        }
        var recipe = inky.getRecipeForIngredients(ingredients);
        if (recipe != null && recipe.known) {
            outputText.text = inky.attributeMap[recipe.attributeName].name;
        } else {
            outputText.text = "???";
        }
        outputView.SetActive(true);
    }

    /// <summary>
    /// An unknown recipe is announced and the screen hidden, but its ingredients are still spent
    /// and its attribute still crafted. Marking it known afterwards lets later previews show its
    /// name. With no match, ingredients are spent for nothing.
    /// </summary>
    public void Craft() {
        var recipe = inky.getRecipeForIngredients(ingredients);
        if (recipe != null) {
            if (!recipe.known) {
                inky.newRecipeFound(recipe);
                Hide();
            }
            foreach (var i in ingredients) {
                inky.consumeIngredient(i);
            }
            inky.craftRecipe(recipe);
            recipe.known = true;
            outputText.text = inky.attributeMap[recipe.attributeName].name;
        } else {
            foreach (var i in ingredients) {
                inky.consumeIngredient(i);
            }
            inky.attributeChange("Nothing found.");
        }
    }
}
