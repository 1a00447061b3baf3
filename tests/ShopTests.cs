/*
 * Checks shop previews, purchases, undo on close and persistence of worn items, bought items and
 * colours across restarts. Worn reads activeInHierarchy, so an item counts only when it and all
 * its parents are active. Previews lists the current tab's preview buttons in child order, so
 * "click Preview(Clone) 2" targets Previews()[1]. Purchases and selections are saved as text under
 * keys that combine a prefix with the part name.
 */
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    static bool Worn(string item)
    {
        return Events.Object(item).activeInHierarchy;
    }

    static PreviewButton[] Previews()
    {
        return Events.Object("ShopItems").GetComponentsInChildren<PreviewButton>();
    }

    [Fact]
    public void ItemsPreviewBuyAndClose()
    {
        Play("wait 1", "click Earn60", "open Shop");
        var buttons = Previews();
        // The three items have white, grey and black preview colours; the third cannot be clicked
        // and the second shows its NovaLabel.
        Assert.Equal(new[] { "RGBA(1.000, 1.000, 1.000, 1.000)", "RGBA(0.500, 0.500, 0.500, 1.000)", "RGBA(0.000, 0.000, 0.000, 1.000)" },
            buttons.Select(b => b.Image.color.ToString()));
        Assert.False(buttons[2].Button.interactable);
        Assert.True(buttons[1].NovaLabel.gameObject.activeSelf);

        // Previewing the second background sets the price to 40, enables Buy and puts on beach in
        // place of room.
        var log = Play("click Preview(Clone) 2");
        Assert.Contains("GUI: ByButton", log);
        Assert.Equal(40, Var("GUI", "price"));
        Assert.True(Get<Button>("Buy").interactable);
        Assert.True(Worn("beach"));
        Assert.False(Worn("room"));

        // Buying takes 40 of the 70 coins, turns the preview white, hides Buy and saves both the
        // bought list and the selection.
        Play("click Buy");
        Assert.Equal(30, Var("Main", "currentBalance"));
        Assert.Equal(Color.white, Previews()[1].Image.color);
        Assert.False(Events.Object("Buy").activeSelf);
        Assert.Equal("room||beach|", Saved("bying-Background"));
        Assert.Equal("beach|", Saved("selected-Background"));

        // The second costume can only be previewed; Buy is disabled and a click on it is refused.
        Play("click TabCostume", "click Preview(Clone) 2");
        Assert.Equal("dress", Get<Flowchart>("Clothes").GetStringVariable("clothes"));
        Assert.False(Get<Button>("Buy").interactable);
        Assert.Contains("Buy cannot be pressed", Play("click Buy"));
        Assert.True(Worn("dress"));

        // Closing shows a banner and an interstitial, runs the Clothes reaction, removes the
        // previewed dress so casual returns, and keeps the bought beach.
        log = Play("click CloseShop");
        Assert.Contains("Ads: banner shown", log);
        Assert.Contains("Ads: interstitial shown", log);
        Assert.Contains("Clothes: Reaction", log);
        Assert.False(Worn("dress"));
        Assert.True(Worn("casual"));
        Assert.True(Worn("beach"));
        Assert.False(Events.Object("Shop").activeSelf);
    }

    [Fact]
    public void HairColourPreviewBuyForFiftyAndUndoOnClose()
    {
        Play("wait 1", "click Earn60", "open Shop", "click TabHairColor", "click Preview(Clone) 2");
        // The saved text #8C4512FF is the hex form of 140, 69, 18; buying at 50 leaves 70 - 50 =
        // 20.
        var brown = new Color32(140, 69, 18, 255);
        Assert.Equal(50, Var("GUI", "price"));
        Assert.Equal(((Color)brown).ToString(), Get<SpriteRenderer>("HairBase").color.ToString());
        Play("click Buy");
        Assert.Equal(20, Var("Main", "currentBalance"));
        Assert.Equal("#8C4512FF", Saved("color-Hair"));

        // Previewing the third colour changes the hair's green channel to 0.8, and closing
        // restores the bought brown without changing the saved colour.
        Play("click Preview(Clone) 3");
        Assert.Equal(0.8f, Get<SpriteRenderer>("short").color.g, 2);
        Play("click CloseShop");
        Assert.Equal(((Color)brown).ToString(), Get<SpriteRenderer>("short").color.ToString());
        Assert.Equal("#8C4512FF", Saved("color-Hair"));
    }

    [Fact]
    public void WornAndBoughtItemsAndColourComeBackAfterARestart()
    {
        // Earns 130 coins, then buys beach for 40 and brown for 50; after the restart the hair's
        // red channel is 140/255, about 0.549.
        Play("wait 1", "click Earn60", "click Earn60", "open Shop", "click Preview(Clone) 2", "click Buy",
            "click TabHairColor", "click Preview(Clone) 2", "click Buy", "click CloseShop");
        Restart();
        Play("wait 0.1");
        Assert.True(Worn("beach"));
        Assert.False(Worn("room"));
        var hair = Get<ClothesType>("Hair");
        Assert.Equal("#8C4512FF", hair.CurrentColor);
        Assert.Equal(0.549f, Get<SpriteRenderer>("short").color.r, 3);
        Assert.True(Get<ClothesType>("Background").HasItem("beach"));
        Assert.True(hair.HasColor("#8C4512FF"));
    }

    [Fact]
    public void AvatarPartKeepsBoughtIdsAcrossARestart()
    {
        Play("wait 0.1");
        // natural is owned from the start; glitter added here must be stored and survive the
        // restart.
        var part = Get<AvatarPart>("AvatarPart");
        Assert.True(part.HasItem("natural"));
        Assert.False(part.HasItem("glitter"));
        part.AddItem("glitter");
        Restart();
        Play("wait 0.1");
        part = Get<AvatarPart>("AvatarPart");
        Assert.True(part.HasItem("glitter"));
        Assert.True(part.HasItem("natural"));
    }

    [Fact]
    public void SingleSelectReplacesTheWornItem_MultiselectToggles()
    {
        Play("wait 1");
        var background = Get<ClothesType>("Background");
        // A background selection replaces the worn one; accessories toggle, so selecting glasses
        // again removes them and leaves bow.
        background.Select("beach");
        Assert.True(Worn("beach"));
        Assert.False(Worn("room"));

        var accessories = Get<ClothesType>("Accessories");
        accessories.Select("glasses");
        accessories.Select("bow");
        Assert.True(Worn("glasses") && Worn("bow"));
        accessories.Select("glasses");
        Assert.False(Worn("glasses"));
        Assert.True(Worn("bow"));
    }

    [Fact]
    public void ClosingAfterPreviewsInSeveralParts_UndoesThem_ATabSwitchHidesBuy_AndNeverSavesAPreviewAsWorn()
    {
        // Switching tabs undoes the background preview, so room is back while the glasses preview
        // stays on.
        Play("wait 1", "click Earn60", "open Shop", "click Preview(Clone) 2", "click TabAccessories", "click Preview(Clone) 1");
        Assert.False(Worn("beach"));
        Assert.True(Worn("room"));
        Assert.True(Worn("glasses"));
        Play("click TabCostume", "click Preview(Clone) 2", "click TabBackground");
        // Switching tabs hides Buy.
        Assert.False(Events.Object("Buy").activeSelf);
        Play("click CloseShop");
        // Closing spends nothing, saves no purchase, removes every preview and saves only the real
        // selections, so room is still worn after the restart.
        Assert.Equal(70, Var("Main", "currentBalance"));
        Assert.Null(Saved("bying-Background"));
        Assert.Empty(Engine.Errors);
        Assert.False(Worn("dress"));
        Assert.False(Worn("glasses"));
        Assert.True(Worn("room"));
        Assert.Equal("room|", Saved("selected-Background"));
        Assert.Null(Saved("selected-Accessories"));
        Restart();
        Play("wait 0.1");
        Assert.True(Worn("room"));
        Assert.False(Worn("beach"));
    }
}
