/*
 * Fungus command that adds its integer value to the game controller's balance, then lets the block
 * continue.
 */
using Fungus;
using UnityEngine;

[CommandInfo("Scripting", "Change Balance", "Change balance")]
public class ChangeBalance : Command
{
    public GameController gameController;

    [SerializeField]
    protected IntegerData value;

    public override void OnEnter()
    {
        gameController.ChangeBalance(value.Value);
        Continue();
    }
}
