/*
 * Fungus command that asks the social controller to show its banner, then continues.
 */
using Fungus;

[CommandInfo("Social", "ShowBanner", "Show Banner")]
public class ShowBanner : Command
{
    public SocialController SocialController;

    public override void OnEnter()
    {
        SocialController.ShowBanner();
        Continue();
    }
}
