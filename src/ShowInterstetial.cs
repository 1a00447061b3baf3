/*
 * Fungus command that asks the social controller to show an interstitial, then continues the
 * block.
 */
using Fungus;

[CommandInfo("Social", "Interstetial", "ShowInterstetial")]
public class ShowInterstetial : Command
{
    public SocialController SocialController;

    public override void OnEnter()
    {
        SocialController.ShowInterstitial();
        Continue();
    }
}
