/*
 * Drives the shop panel. Its toggle and close buttons flip visibility unless keepOpen is set, and
 * static helpers let other code query, open or close the single stored instance. As a level-up
 * listener, it reacts once to the first purchase of each of the five upgrades listed in
 * GameConstants.upgradeToPass. Buying the first one pins the shop open behind a focus overlay
 * until DartsGoldToDollar is owned, while buying any of the others hides the shop. The static
 * helpers do nothing until _Ready has stored the instance.
 */
using Godot;

public partial class UiController : Control, LevelUpListener
{
    [Export] private BaseButton toggle;
    [Export] private BaseButton close;
    [Export] private Node2D bodyguardPointer;
    [Export] private Control upgradeFocusScim;
    [Export] private Node2D upgradeFocusPointer;

    /// <summary>
    /// One flag per upgradeToPass entry, seeded from saved levels in _Ready so the one-time
    /// reactions in OnLevelUp don't fire again after a reload.
    /// </summary>
    private bool[] upgradeToPassPurchased = new bool[5];
    /// <summary>
    /// While true, the toggle, the close button and AttemptCloseShop cannot hide the panel;
    /// GameOverCloseShop, OnLevelUp and OpenShopForBodyguard still set Visible directly.
    /// </summary>
    private bool keepOpen = false;
    private static UiController instance;

    // Called when the node enters the scene tree for the first time.
    public override void _Ready()
    {
        instance = this;
        toggle.Pressed += () =>
        {
            if (keepOpen)
            {
                return;
            }
            Visible = !Visible;
            if (Visible)
            {
                AudioManager.PlayAudio(Sfx.UI_SHOP_OPEN, 1, 1);
                ZenithManager.TryToClose();
            }
            // Runs on every press that gets past keepOpen, whether it opens or closes the shop.
            PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_SHOP, 1);
        };
        close.Pressed += () =>
        {
            if (keepOpen)
            {
                return;
            }
            Hide();
        };
        PlayerDataManager.AddListener(this);
        // Uses a fixed bound of 5, so upgradeToPass must have at least five entries.
        for (int i = 0; i < 5; i++)
        {
            int index = GameConstants.upgradeToPass[i];
            if (PlayerDataManager.GetAllUpgradeLevels()[index] > 0)
            {
                upgradeToPassPurchased[i] = true;
            }
        }
        bodyguardPointer.Visible = false;
        upgradeFocusScim.Visible = false;
        upgradeFocusPointer.Visible = false;
    }

    public override void _ExitTree()
    {
        // Unregisters so the player data manager stops calling OnLevelUp on a node that has left
        // the tree.
        PlayerDataManager.RemoveListener(this);
    }

    public void OnLevelUp(long[] upgradeLevels)
    {
        // On the first purchase of entry 0, this hides the bodyguard pointer, locks the shop open
        // with the focus overlay and grants 30,000 of currency type 0. Setting the flag keeps this
        // from repeating.
        if (!upgradeToPassPurchased[0])
        {
            int upgradeIndex = GameConstants.upgradeToPass[0];
            if (upgradeLevels[upgradeIndex] > 0)
            {
                upgradeToPassPurchased[0] = true;
                bodyguardPointer.Visible = false;
                keepOpen = true;
                upgradeFocusScim.Visible = true;
                upgradeFocusPointer.Visible = true;
                PlayerDataManager.AddCurrency(0, 30_000);
            }
        }
        // This is checked on every level-up, including the call that just set keepOpen, so if
        // DartsGoldToDollar is already owned the lock is released at once.
        if (keepOpen && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsGoldToDollar) > 0)
        {
            keepOpen = false;
            upgradeFocusScim.Visible = false;
            upgradeFocusPointer.Visible = false;
        }
        // Starts at 1 because entry 0 is handled above. A first purchase of any entry from 1 to 4
        // hides the shop, even while keepOpen is set.
        for (int i = 1; i < 5; i++)
        {
            if (!upgradeToPassPurchased[i])
            {
                int upgradeIndex = GameConstants.upgradeToPass[i];
                if (upgradeLevels[upgradeIndex] > 0)
                {
                    upgradeToPassPurchased[i] = true;
                    Visible = false;
                }
            }
        }
    }

    // Called every frame. 'delta' is the elapsed time since the previous frame.
    public override void _Process(double delta)
    {
    }

    public static bool ShopOpen()
    {
        // IsInstanceValid guards against a stored node that has been freed, since nothing in this
        // class clears the static field.
        return instance != null && GodotObject.IsInstanceValid(instance) && instance.Visible;
    }
    public static void AttemptCloseShop()
    {
        if (instance != null && GodotObject.IsInstanceValid(instance) && !instance.keepOpen)
        {
            instance.Visible = false;
        }
    }
    public static void GameOverCloseShop()
    {
        if (instance != null && GodotObject.IsInstanceValid(instance))
        {
            instance.Visible = false;
        }
    }
    /// <summary>
    /// Opens the shop regardless of keepOpen and shows the bodyguard pointer, which OnLevelUp hides
    /// once entry 0 is bought.
    /// </summary>
    public static void OpenShopForBodyguard()
    {
        if (instance != null && GodotObject.IsInstanceValid(instance))
        {
            instance.bodyguardPointer.Visible = true;
            instance.Visible = true;
            ZenithManager.TryToClose();
            AudioManager.PlayAudio(Sfx.UI_SHOP_OPEN, 1, 1);
        }
    }
}
