/*
 * Shows a popup listing attribute changes, which its own object destroys on disable.
 */
using UnityEngine;

public class AttributeChangedView : UIView {
    public UnityEngine.UI.Text label;

    public void Init(string description) {
        label.text = description;
    }

    public override void Disable() {
        Destroy(this.gameObject);
    }

    public void onClose() {
        Hide();
    }
}
