/*
 * Shows the queued flags as a row of icons, one child Image per flag, in the order received.
 * Highlight tints the child at a given index, so indices follow flag order in playback; Clear
 * destroys every Image under this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class History : MonoBehaviour {
    public GameObject imagePrefab;

    public Sprite UpRightSprite;
    public Sprite UpLeftSprite;
    public Sprite LeftSprite;
    public Sprite RightSprite;

    public Color highlightColor;

    public void AddToHistory(Flag flag) {
        var go = Instantiate(imagePrefab, transform);
        go.transform.localScale = Vector3.one;
        switch (flag) {
            case Flag.Left:
                go.GetComponent<Image>().sprite = LeftSprite;
                break;
            case Flag.Right:
                go.GetComponent<Image>().sprite = RightSprite;
                break;
            case Flag.LeftUp:
                go.GetComponent<Image>().sprite = UpLeftSprite;
                break;
            default:
                // Any flag other than Left, Right and LeftUp shows the up-right icon.
                go.GetComponent<Image>().sprite = UpRightSprite;
                break;
        }

    }

    public void Clear() {
        var allImages = gameObject.GetComponentsInChildren<Image>();
        foreach (var image in allImages) {
            Destroy(image.gameObject);
        }          
    }

    public void Highlight(int i) {
        // Resets every icon to white first, so only one entry is tinted at a time.
        ClearHighlights();
        transform.GetChild(i).GetComponent<Image>().color = highlightColor;
    }

    public void ClearHighlights() {
        var allImages = GetComponentsInChildren<Image>();
        foreach (var image in allImages) {
            image.color = Color.white;
        }
    }
}
