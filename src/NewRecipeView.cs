/*
 * Announces a newly found attribute path, and Continue plays that knot at once.
 */
using UnityEngine;

public class NewRecipeView : UIView {
    public UnityEngine.UI.Text label;
    private Inky inky;
    private KnotDeckData knot;

    public void Init(Inky i, KnotDeckData k) {
        inky = i;
        knot = k;
        var attribute = inky.attributeMap[k.attribute];
        label.text = "You've found a path of <color=blue>"+attribute.name+"</color> to explore.";
    }

    public void Continue() {
        inky.Play(knot);
        Hide();
    }
}
