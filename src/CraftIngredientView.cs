/*
 * One crafting slot. It lists a button for each attribute the player holds and remembers which one
 * was picked. Inky marks the crafting UI dirty when attributes change, and the next refreshUI
 * rebuilds the buttons. Every selection is reported to the parent screen so it can recheck the
 * recipe.
 */
using UnityEngine;
using System.Collections.Generic;

public class CraftIngredientView : MonoBehaviour {
    public AttributeView listViewPrefab;
    public RectTransform listContainer;
    public GameObject selectedIngredientView;
    public AttributeView selectedAttributeView;
    /// <summary>
    /// Holds the same AttributeData object Inky holds, so quantity changes show through without
    /// copying.
    /// </summary>
    public AttributeData selectedAttribute;

    public List<AttributeView> views = new List<AttributeView>();

    private Inky inky;
    private AttributeUI parent;

    public void Init(AttributeUI p, Inky i) {
        inky = i;
        parent = p;
        selectedIngredientView.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys the old buttons before building new ones; parent must be set on each view before
    /// Init so a click can reach selectIngredient.
    /// </summary>
    public void refreshUI() {
        clearViewsAndSelection();
        foreach (var attribute in inky.playerAttributes) {
            var aView = Instantiate<AttributeView>(listViewPrefab);
            aView.parent = this;
            aView.Init(attribute);
            aView.transform.SetParent(listContainer, false);
            views.Add(aView);
        }
    }

    private void clearViewsAndSelection() {
        foreach (var view in views) {
            Destroy(view.gameObject);
        }
        views.Clear();
        // A selection survives a refresh only while the player still holds some of that attribute,
        // since attributes at zero leave playerAttributes; a dropped selection leaves the crafting
        // ingredients too.
        if (selectedAttribute != null && !inky.playerAttributes.Contains(selectedAttribute)) {
            selectedAttribute = null;
            selectedIngredientView.gameObject.SetActive(false);
            parent.onIngredientSelected();
        }
    }

    public void selectIngredient(AttributeView view) {
        Debug.Log("selectIngredient:" + view.data.key);

        selectedAttribute = view.data;
        selectedIngredientView.gameObject.SetActive(true);
        selectedAttributeView.Show(selectedAttribute);
        parent.onIngredientSelected();
    }
}
