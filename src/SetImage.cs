/*
 * Fungus command that replaces a UI Image's sprite with the given sprite, then continues.
 */
using Fungus;
using UnityEngine;
using UnityEngine.UI;

[CommandInfo("UI", "Set Image", "Set sprite to UI.Image")]
public class SetImage : Command
{
    public Image uiImage;
    public Sprite newSprite;

    public override void OnEnter()
    {
        uiImage.sprite = newSprite;
        Continue();
    }
}
