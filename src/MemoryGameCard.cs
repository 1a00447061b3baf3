/*
 * Turns a card face up by showing its picture on the CardWhite background, or face down by hiding
 * the picture behind CardBack.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemoryGameCard : MonoBehaviour {
    public Image Image;
    public Image Background;
    public Button Button;
    public Sprite CardBack;
    public Sprite CardWhite;

    public void Show()
    {
        Image.gameObject.SetActive(true);
        Background.sprite = CardWhite;
    }

    public void Hide()
    {
        Image.gameObject.SetActive(false);
        Background.sprite = CardBack;
    }
}
