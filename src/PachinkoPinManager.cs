/*
 * Tracks levels for a triangular pachinko pin layout. Pin hits become XP through
 * PlayerDataManager, and pin sprites change as their levels rise. ReloadLevels must run before
 * RegisterPin or any hit, because it allocates the level and sprite arrays those calls index into.
 * OnLevelUp reacts to upgrades: it enables hit tracking, raises the level-to-generation factor and
 * enables mega XP. The summed pin level, scaled by that factor, sets the ball generation
 * multiplier.
 */
using Godot;
using System;

public partial class PachinkoPinManager : Node, LevelUpListener
{
    [Export]
    private Texture2D[] pinTexArray;
    [Export]
    private Texture2D[] pinLvUpArray;
    [Export]
    private Node2D levelUpContainer;
    /// <summary>
    /// Maps a pin level to a texture index, so several high levels share one texture. For example,
    /// level 20 maps to 17.
    /// </summary>
    private int[] pinTexIndex = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 15, 16, 16, 16, 17, 17, 17, 17, 18, 18, 18, 18, 18, 19 };

    private Sprite2D[] pinArray;
    private long[] pinLevels;
    private long currentTotalLevel;
    private double ballGenMulti = 1;
    private bool active = false;
    private bool megaXpActive = false;
    private float lvlToGenMul = 0;

    public override void _Ready()
    {
        PlayerDataManager.AddListener(this);
        OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }

    public void ReloadLevels()
    {
        var pachiLevels = PlayerDataManager.GetPachiPinLevelArray();
        pinLevels = new long[pachiLevels.Length];
        Array.Copy(pachiLevels, pinLevels, pachiLevels.Length);
        pinArray = new Sprite2D[pachiLevels.Length];
        currentTotalLevel = 0;
        for (int i = 0; i < pinLevels.Length; i++)
        {
            currentTotalLevel += pinLevels[i];
        }
        // For example, a factor of 5 and a total level of 40 give 1 + 200 / 100 = 3.
        ballGenMulti = 1 + (lvlToGenMul * currentTotalLevel / 100);

    }

    public void RegisterPin(Sprite2D pinSprite, int pinIndex)
    {
        pinArray[pinIndex] = pinSprite;
        SetTexture(pinIndex);
    }

    public long OnPinHit(int row, int rowOffsetNonNegative)
    {
        if (!active)
        {
            return 0;
        }

        // Pins are numbered row by row. Rows before row r hold 1 + 2 + ... + r pins, so row 3 with
        // offset 1 gives 6 + (1 + 3) / 2 = 8.
        int pinIndex = 0;
        for (int i = 0; i < row; i++)
        {
            pinIndex += i + 1;
        }
        pinIndex += (rowOffsetNonNegative + row) / 2;

        double pinXp = PlayerDataManager.GetAttribute(AttributeIndex.PACHI_PIN_XP_GAIN);
        long pinXpRounded = (long) pinXp;

        // Randf returns a value in [0, 1), so this fires on about one hit in ten thousand.
        if (megaXpActive && GD.Randf() * 100 < 0.01)
        {
            pinXpRounded = (long) Math.Floor(PlayerDataManager.GetAttribute(AttributeIndex.PACHI_MEGA_XP_MUL) * pinXp);
        }

        OnPinIndexHit(pinIndex, pinXpRounded);
        
        // Returns the level after the hit. When tracking is inactive, the method returns 0
        // instead.
        return pinLevels[pinIndex];
    }

    private void OnPinIndexHit(int pinIndex, long pinXp)
    {
        long newPinLevel = PlayerDataManager.AddPachiPinXP(pinIndex, pinXp);
        // Only a rise in level changes state. An equal or lower returned level leaves the total,
        // multiplier and texture untouched.
        if (newPinLevel > pinLevels[pinIndex])
        {
            currentTotalLevel += newPinLevel - pinLevels[pinIndex];
            ballGenMulti = 1 + (lvlToGenMul * currentTotalLevel / 100);
            pinLevels[pinIndex] = newPinLevel;
            SetTexture(pinIndex);

            var levelUpNotif = new LevelUpNotif();
            // The level-up image uses the entry one below the pin's new texture index.
            levelUpNotif.Texture = pinLvUpArray[GetTextureIndex(pinIndex) - 1];

            levelUpContainer.AddChild(levelUpNotif);
            levelUpNotif.Position = pinArray[pinIndex].Position + Vector2.Up * 20;
            levelUpNotif.startPosition = levelUpNotif.Position;

            if (WorldController.CURRENT_WORLD == 2)
            {
                AudioManager.PlayAudio(Sfx.PACHI_PIN_LVL_UP, 1);

            }

        }
    }




    private int GetTextureIndex(int pinIndex)
    {
        long pinLv = pinLevels[pinIndex];
        if (pinLv < pinTexIndex.Length)
        {
            return pinTexIndex[pinLv];
        }
        else
        {
            return pinTexIndex[pinTexIndex.Length - 1];
        }
    }

    private void SetTexture(int pinIndex)
    {
        pinArray[pinIndex].Texture = pinTexArray[GetTextureIndex(pinIndex)];
    }

    public void OnLevelUp(long[] upgradeLevels)
    {
        if (!active && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoPegLvlUnlock) > 0)
        {
            active = true;
        }

        // The factor only ever rises, and the multiplier is recomputed against the current total.
        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoPegLvlGen) > lvlToGenMul)
        {
            lvlToGenMul = PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoPegLvlGen);
            ballGenMulti = 1 + (lvlToGenMul * currentTotalLevel / 100);
        }

        if (!megaXpActive && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoPegMegaXp) > 0)
        {
            megaXpActive = true;
        }
    }

    internal double GetBallGenMulti()
    {
        return ballGenMulti;
    }

    /// <summary>
    /// Static variant that reads the stored levels directly and uses a fixed factor of 1,
    /// independent of any instance state.
    /// </summary>
    internal static double _CalcBallGenMuli()
    {
        var pachiLevels = PlayerDataManager.GetPachiPinLevelArray();
        double currentTotalLevel = 0;
        for (int i = 0; i < pachiLevels.Length; i++)
        {
            currentTotalLevel += pachiLevels[i];
        }

        return 1 + (currentTotalLevel / 100);

    }
}
