/*
 * Fungus command that assigns the given sprite to a sprite renderer, then continues the block.
 */
using Fungus;
using UnityEngine;

[CommandInfo("Sprite", "Set Sprite", "Set sprite to SpriteRenderer")]
public class SetSprite : Command
{
    public SpriteRenderer spriteRenderer;
    public Sprite newSprite;

    public override void OnEnter()
    {
        spriteRenderer.sprite = newSprite;
        Continue();
    }
}
