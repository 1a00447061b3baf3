/*
 * Preview tile for an item. Setting HasItem shows the image white when the item is owned and grey
 * otherwise, and ShowNewLabel reveals the label only for items not owned.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreviewButton : MonoBehaviour
{
    public Image Image;
    public Button Button;
    public Text NovaLabel;
    private bool hasItem;
    public bool HasItem
    {
        set
        {
            hasItem = value;
            if (value)
            {
                Image.color = Color.white;
            }
            else
            {
                Image.color = Color.gray;
            }
        }
    }

    public void ShowNewLabel()
    {
        if (!hasItem)
        {
            NovaLabel.gameObject.SetActive(true);
        }
    }
}
