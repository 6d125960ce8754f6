/*
 * Runs a row of shaker buttons. A press spends one stored use, unless a random free roll succeeds,
 * restarts that shaker's press animation and fires one of four effects chosen by index. Every 9000
 * update frames each unlocked shaker gains uses. Counts and dimming are redrawn after every
 * change. The exported arrays and SHAKER_UNLOCK_UPG are indexed by the same shaker index, so each
 * needs at least as many entries as shakerButtons.
 */
using Godot;
using System;
using System.Collections.Generic;

public partial class ShakerManager : Node, LoopListener, LevelUpListener
{
    /// <summary>
    /// Shaker i counts as unlocked once the upgrade at position i has a level above zero.
    /// </summary>
    private UpgradeIndex[] SHAKER_UNLOCK_UPG = {
		UpgradeIndex.SushiSaltShaker,
		UpgradeIndex.SushiPepperShaker,
		UpgradeIndex.SushiMelangeShaker,
		UpgradeIndex.SushiSaffronShaker
	};

    private const float PRESS_ANIM_DURATION = 1.6f;
    /// <summary>
    /// At 30 updates a second, 9000 frames is five minutes.
    /// </summary>
    private const int FRAMES_FIVE_MIN = 9000;

    [Export] private Control[] shakerVis;
    [Export] private TextureButton[] shakerButtons;
    [Export] private Sprite2D[] shakerDisplay;
    [Export] private SpriteNumberControlNode[] shakerUseCountDisplay;
    [Export] private SushiGridManager sushiGridManager;
    [Export] private SpriteNumberControlNode greenMultiDisplay;
    /// <summary>
    /// Seconds elapsed in each shaker's press animation. The array starts at zero, so every shaker
    /// plays the animation once when the scene starts.
    /// </summary>
    private float[] timers;

    private int addUseFrames = 0;

    public override void _Ready()
    {
        timers = new float[shakerButtons.Length];
        for (int i = 0; i < shakerButtons.Length; i++)
        {
            // Copied into a local so each handler captures its own index rather than the shared
            // loop variable.
            int shakerIndex = i;
            shakerVis[i].Hide();
            shakerButtons[i].Pressed += () => UseShaker(shakerIndex);
        }

        UpdateCoordinatorNode.instance.AddListener(this);
        PlayerDataManager.AddListener(this);
        // Applies the current levels now so shakers that are already unlocked appear without
        // waiting for a level-up.
        OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());

        UpdateShakerCounts();

        greenMultiDisplay.UpdateValue(NumberFormat.ThreeDigits(PlayerDataManager.GetGreenShakeMulti()));
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }

    public override void _Process(double delta)
    {
        for (int i = 0; i < shakerButtons.Length; i++)
        {
            // Once the timer passes 1.6 seconds the display is left at its final scale and
            // rotation until the next press resets the timer.
            if (timers[i] < PRESS_ANIM_DURATION)
            {
                timers[i] += (float)delta;
                float amount = timers[i] / PRESS_ANIM_DURATION;
                if (amount > 1) amount = 1;
                const float startScale = 0.7f;
                float scale = Utils.easeOutBack(startScale, 1, amount * PRESS_ANIM_DURATION);
                shakerDisplay[i].Scale = new Vector2(scale, scale);

                const float startRot = -Mathf.Pi / 6;
                const float endRot = 0f;
                float rot = Utils.easeInBounce(startRot, endRot, amount, 3.2f);
                shakerDisplay[i].Rotation = rot;
            }
        }
    }

    private void UseShaker(int shakerIndex)
    {
        if (PlayerDataManager.GetShakerCount(shakerIndex) > 0)
        {
            bool free = false;
            // With a chance of 0.25, about one press in four keeps its use.
            if (GD.Randf() < PlayerDataManager.GetAttribute(AttributeIndex.FREE_SHAKER_CHANCE))
                free = true;

            if (!free)
                PlayerDataManager.AddShakerUse(shakerIndex, -1);

            UpdateShakerCounts();

            // Pitch rises 0.1 per index, so shaker 3 plays at 1.2.
            if (WorldController.CURRENT_WORLD == 3)
                AudioManager.PlayAudio(Sfx.SUSHI_SHAKER_USED, 1, 0.9f + shakerIndex * 0.1f);

            // Zeroing the timer restarts the press animation in _Process.
            timers[shakerIndex] = 0;

            switch (shakerIndex)
            {
                case 0:
                    sushiGridManager.DoSaltShaker();
                    break;
                case 1:
                    sushiGridManager.DoPepperShake();
                    break;
                case 2:
                    RibbonGainManager.AddImmediateMinsOfCurrency(2);
                    break;
                case 3:
                    // The display and multiplier are refreshed only when DoGreenShake returns
                    // true.
                    if (PlayerDataManager.DoGreenShake())
                    {
                        greenMultiDisplay.UpdateValue(NumberFormat.ThreeDigits(PlayerDataManager.GetGreenShakeMulti()));
                        RibbonGainManager.UpdateSushiMulti();
                    }
                    break;
            }
        }
    }

    public void OnUpdate(long frame, float[] input) 
    {
        // The counter advances on each update call, not by real time.
        addUseFrames++;
        if (addUseFrames >= FRAMES_FIVE_MIN)
        {
            int amountToAdd = 1;
            double chance = PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_EXTRA_SHAKE_CHANCE);
            // The chance is tested only when it is positive. A success doubles the gain to two
            // uses for every unlocked shaker.
            if (chance > 0 && GD.Randf() < chance)
                amountToAdd = 2;

            addUseFrames = 0;
            for (int i = 0; i < shakerButtons.Length; i++)
            {
                if (PlayerDataManager.GetUpgradeLevel(SHAKER_UNLOCK_UPG[i]) > 0)
                    PlayerDataManager.AddShakerUse(i, amountToAdd);
            }

            UpdateShakerCounts();
        }
    }

    private void UpdateShakerCounts()
    {
        for (int i = 0; i < shakerButtons.Length; i++)
        {
            long count = PlayerDataManager.GetShakerCount(i);
            shakerUseCountDisplay[i].UpdateValue(CurrencyManager.GetBigIntForDisplay(count));
            // A count of zero or below is drawn at half alpha. The button stays pressable, but
            // UseShaker does nothing while the count is not positive.
            if (count <= 0)
            {
                shakerDisplay[i].SelfModulate = Utils.HALF_ALPHA_COLOR;
                shakerUseCountDisplay[i].SelfModulate = Utils.HALF_ALPHA_COLOR;
            }
            else
            {
                shakerDisplay[i].SelfModulate = Utils.DEFAULT_COLOR;
                shakerUseCountDisplay[i].SelfModulate = Utils.DEFAULT_COLOR;
            }
        }
    }

    /// <summary>
    /// Gives all the uses to one unlocked shaker chosen uniformly. For example, if shakers 0 and 2
    /// are unlocked, each has a one-in-two chance. With none unlocked, the uses are dropped.
    /// </summary>
    public void AddRandomShakerUse(int uses)
    {
        List<int> unlocked = new();
        for (int i = 0; i < shakerButtons.Length; i++)
        {
            if (PlayerDataManager.GetUpgradeLevel(SHAKER_UNLOCK_UPG[i]) > 0)
                unlocked.Add(i);
        }

        if (unlocked.Count > 0)
        {
            int choice = unlocked[Utils.RandomInt(unlocked.Count)];
            PlayerDataManager.AddShakerUse(choice, uses);
            UpdateShakerCounts();
        }
    }

    public void OnDraw(long frame, float part) { }

    /// <summary>
    /// Only reveals shakers, never hides them. Levels are read from PlayerDataManager rather than
    /// from the passed array.
    /// </summary>
    public void OnLevelUp(long[] upgradeLevels)
    {
        for (int i = 0; i < shakerButtons.Length; i++)
        {
            if (!shakerVis[i].Visible && PlayerDataManager.GetUpgradeLevel(SHAKER_UNLOCK_UPG[i]) > 0)
                shakerVis[i].Show();
        }
    }
}
