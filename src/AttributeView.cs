/*
 * One row in an ingredient slot's list. Selecting it hands its attribute back to the owning slot.
 */
using UnityEngine;

public class AttributeView : MonoBehaviour {
    public UnityEngine.UI.Text label;
    [System.NonSerialized, HideInInspector] public CraftIngredientView parent;
    [System.NonSerialized, HideInInspector] public AttributeData data;

    public void Init(AttributeData d) {
        data = d;
        label.text = data.name + " : " + data.quantity;
    }

    /// <summary>
    /// Shows ": 1" rather than the held amount, since a slot spends one unit.
    /// </summary>
    public void Show(AttributeData d) {
        data = d;
        label.text = data.name + " : 1";
    }

    public void OnSelect() {
        parent.selectIngredient(this);
    }

}
