/*
 * Holds one recipe ingredient: an attribute key and the quantity it needs.
 */
using UnityEngine;

[System.Serializable]
public class IngredientData {
    public string attribute;
    public int quantity;
}
