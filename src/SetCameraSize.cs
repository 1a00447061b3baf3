/*
 * Fungus command that sets the target camera's orthographic size to a whole-number value, then
 * continues the block.
 */
using Fungus;
using UnityEngine;
using UnityEngine.UI;

[CommandInfo("Camera", "Set Camera Size", "Set camera orthographic size")]
public class SetCameraSize : Command
{
    public Camera targetCamera;
    public int newSize;

    public override void OnEnter()
    {
        targetCamera.orthographicSize = newSize;
        Continue();
    }
}
