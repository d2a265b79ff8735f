/*
 * Links ingredients to the attribute they craft; known resets each run.
 */
using UnityEngine;

[System.Serializable]
public class RecipeData {
    public string attributeName;
    public IngredientData[] ingredients;
    [System.NonSerialized]
    public bool known = false;
}
