/*
 * Shown when the story runs out of choices; it leads to crafting, the next arc, or, once all
 * humanity is found, winning.
 */
using UnityEngine;

public class SegwayView : UIView {
    private Inky inky;

    public UnityEngine.UI.Text storyTextLabel;
    public GameObject craftButton;
    public UnityEngine.UI.Text storyButton;
    public bool hasWon = true;

    public void Init(Inky i) {
        inky = i;
        gameObject.SetActive(false);
    }

    public void Show(string storyText, bool hw) {
        hasWon = hw;
        // Nothing here turns the craft button or text back, so the won state stays.
        if (hasWon) {
            craftButton.SetActive(false);
            storyButton.text = "Something feels different...";
        }
        Show();
        storyTextLabel.text = storyText;
    }

    public void Continue() {
        Hide();
        if (hasWon) {
            inky.winGame();
        } else {
            inky.nextArc();
        }
    }

    public void GotoCrafting() {
        Hide();
        inky.showCrafting();
    }
}
