using UnityEngine;

/// <summary>
/// Base of the game's screens and popups: Show activates the view, Hide ends in Disable.
/// </summary>
public class UIView : MonoBehaviour {
    protected Animator anim;

    public virtual void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        Disable();
    }

    public virtual void Disable() {
        gameObject.SetActive(false);
    }
}
