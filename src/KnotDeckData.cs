/*
 * Holds one story knot's path, dealing weight, starter flag and attribute.
 */
using UnityEngine;

[System.Serializable]
public class KnotDeckData {
    public string knotPath;
    public float probability;
    public bool starterKnot;
    public string attribute;
}
