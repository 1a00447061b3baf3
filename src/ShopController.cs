/*
 * Drives the clothes shop. SelectTab rebuilds the grid of preview buttons for one clothes part.
 * Clicking a button previews the item or color through ClothesController and shows a buy button
 * with its price, enabled by the balance, and ByItem pays for whatever was clicked last. The
 * current part, button and color carry over between these calls, and a null selectedColor means an
 * item is pending. Opening the shop hides the banner and the buy button; CloseShop brings the
 * banner back, shows an interstitial and runs the Reaction block.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour
{
    public GameController GameController;
    public RelationLevelController RelationsController;
    public GUIController GUIController;
    public SocialController SocialController;
    public ClothesController ClothesController;
    public RectTransform ButtonsContainer;
    public PreviewButton PreviewPrefab;
    public ClothesType HairPart;
    public Fungus.Flowchart ClothesFlowchart;
    private List<PreviewButton> buttons;
    private ClothesItem currentPart;
    private PreviewButton currentButton;
    /// <summary>
    /// Every color costs this same fixed price.
    /// </summary>
    private int COLOR_PRICE = 50;
    private string currentTab = "Background";
    private string selectedColor;
    
	void Awake()
    {
        // The list is created in Awake because OnEnable, which Unity runs before Start, already
        // calls SelectTab.
        buttons = new List<PreviewButton>();
    }
    
	void Start()
    {
        // On the first opening OnEnable has already built this tab, so this call replaces those
        // buttons.
        SelectTab(currentTab);
        ClothesController.OnOpenShop(currentTab);
    }

    void OnEnable()
    {
        GUIController.HideByButton();
        SocialController.HideBanner();
        SelectTab(currentTab);
    }

    public void SelectTab(string tab)
    {
        // The old buttons are destroyed and forgotten before the new tab is built.
        foreach (PreviewButton b in buttons)
        {
            Destroy(b.gameObject);
        }
        buttons.Clear();
        if (tab != "HairColor")
        {
            currentTab = tab;
            ClothesType type = ClothesController.GetPart(tab);
            List<ClothesItem> items = type.Items;
            foreach (ClothesItem item in items)
            {
                PreviewButton newPreview = Instantiate(PreviewPrefab, this.ButtonsContainer, false);
                newPreview.gameObject.SetActive(true);
                newPreview.Image.sprite = item.Preview;
                newPreview.HasItem = type.HasItem(item.Id);
                // Items above the current relation level show as black buttons that can't be
                // clicked.
                if (item.RelationRange <= RelationsController.RelationLevel)
                {
                    newPreview.Button.onClick.AddListener(() => { this.OnClickItem(tab, newPreview, item); });
                }
                else
                {
                    newPreview.Image.color = Color.black;
                    newPreview.Button.interactable = false;
                }
                if (item.RelationRange == RelationsController.RelationLevel)
                {
                    // new
                    newPreview.ShowNewLabel();
                }
                buttons.Add(newPreview);
            }
            // Color buttons carry no sprite and are tinted with their color; hair colors appear
            // only in the HairColor tab.
            if (type.Colorize && tab != "Hair")
            {
                //color
                for (int i = 0; i < type.Colors.Count; i++)
                {
                    Color color = type.Colors[i];
                    PreviewButton newPreview = Instantiate(PreviewPrefab, this.ButtonsContainer, false);
                    newPreview.gameObject.SetActive(true);
                    newPreview.Image.sprite = null;
                    newPreview.HasItem = true;
                    newPreview.Button.onClick.AddListener(() => { this.OnClickColor(tab, newPreview, ClothesType.colorToString(color)); });
                    newPreview.Image.color = color;
                    buttons.Add(newPreview);
                }
            }
        }
        else
        {
            // Hair colors are stored under Hair, so a later color purchase in ByItem uses that
            // part name.
            currentTab = "Hair";
            //color
            for (int i = 0; i < HairPart.Colors.Count; i++)
            {
                Color color = HairPart.Colors[i];
                PreviewButton newPreview = Instantiate(PreviewPrefab, this.ButtonsContainer, false);
                newPreview.gameObject.SetActive(true);
                newPreview.Image.sprite = null;
                newPreview.HasItem = true;
                newPreview.Button.onClick.AddListener(() => { this.OnClickColor("Hair", newPreview, ClothesType.colorToString(color)); });
                newPreview.Image.color = color;
                buttons.Add(newPreview);
            }
        }
        // The height fits four buttons per row at 245 each, so 9 buttons need 3 rows and a height
        // of 735.
        ButtonsContainer.sizeDelta = new Vector2(ButtonsContainer.sizeDelta.x, Mathf.Ceil(buttons.Count / 4f) * 245);
        // Resets the scroll to the top of the list.
        ButtonsContainer.localPosition = new Vector3(0, 0, 0);
    }

    public void OnClickColor(string clothesType, PreviewButton button, string colorId)
    {
        selectedColor = colorId;
        currentButton = button;
        if (!ClothesController.GetPart(clothesType).HasColor(colorId))
        {
            // The second argument tells whether the current balance can cover the price.
            GUIController.ShowByButton(COLOR_PRICE, GameController.CurrentBalance >= COLOR_PRICE);
        }
        else
        {
            GUIController.HideByButton();
        }
        ClothesController.ShowColor(clothesType, selectedColor);
    }

    public void OnClickItem(string clothesType, PreviewButton button, ClothesItem part)
    {
        // Clearing the color marks an item as the purchase ByItem will make.
        selectedColor = null;
        currentPart = part;
        currentButton = button;
        // No buy button appears for owned items, or for multiselect parts whose item is already
        // shown.
        if (ClothesController.GetPart(clothesType).HasItem(part.Id) ||
            (ClothesController.IsItemShowed(clothesType, part.Id) && ClothesController.GetPart(clothesType).Multiselect))
        {
            GUIController.HideByButton();
        }
        else
        {
            GUIController.ShowByButton(part.Price, GameController.CurrentBalance >= currentPart.Price);
        }
        ClothesController.ShowItem(clothesType, part.Id);
        // A costume preview also updates the flowchart's clothes variable.
        if (clothesType == "Costume")
        {
            ClothesFlowchart.SetStringVariable("clothes", part.Id);
        }
    }

    public void ByItem()
    {
        // This needs an earlier OnClickItem or OnClickColor, and currentTab names the part being
        // bought.
        if (selectedColor == null)
        {
            GameController.ChangeBalance(-currentPart.Price);
            currentButton.HasItem = true;
            GUIController.HideByButton();
            ClothesController.OnItemByed(currentTab, currentPart.Id);
            if (currentTab == "Costume")
            {
                ClothesFlowchart.SetStringVariable("clothes", currentPart.Id);
            }
        }
        else
        {
            GameController.ChangeBalance(-COLOR_PRICE);
            GUIController.HideByButton();
            ClothesController.OnColorByed(currentTab, selectedColor);
        }
    }

    public void CloseShop()
    {
        SocialController.ShowBanner();
        SocialController.ShowInterstitial();
        ClothesController.OnCloseShop();
        // The flowchart object is activated before its Reaction block runs.
        ClothesFlowchart.gameObject.SetActive(true);
        ClothesFlowchart.ExecuteBlock("Reaction");
        this.gameObject.SetActive(false);
    }
}
