/*
 * Fungus command that asks the social controller to hide its banner, then continues.
 */
using Fungus;

[CommandInfo("Social", "HideBanner", "Hide Banner")]
public class HideBanner : Command
{
    public SocialController SocialController;

    public override void OnEnter()
    {
        SocialController.HideBanner();
        Continue();
    }
}
