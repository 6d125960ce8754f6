/*
 * Keeps a button that toggles the gumball manager hidden until the gumball goose upgrade level is
 * above zero, rechecking whenever it is notified of a level-up.
 */
using Godot;

public partial class GumballGoose : Node2D, LevelUpListener
{
    [Export]
    public TextureButton gumballGooseButton;

    public void OnLevelUp(long[] upgradeLevels)
    {
        // was unlocked
        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.GachaGumballGoose) > 0)
        {
            // Nothing here hides it again, so once shown it stays visible.
            Visible = true;
        }
    }

    public override void _Ready()
    {
        Visible = false;
        gumballGooseButton.Pressed += GumballManager.Toggle;
        PlayerDataManager.AddListener(this);
        // Checks once immediately so an already unlocked goose shows without waiting for the next
        // level-up.
        OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }

}
