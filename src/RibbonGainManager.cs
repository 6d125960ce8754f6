/*
 * Pays ribbon currency (currency 3) once per minute of update frames while world 3 is unlocked,
 * and draws that minute's progress as a bar. The per-minute amount is rebuilt from a base gain
 * times several multipliers whenever the base or player attributes change. It is then rounded into
 * a BigInteger that both the timed payout and instant payouts use.
 */
using System.Numerics;
using Godot;

public partial class RibbonGainManager : Node, LoopListener, AttributeChangeListener {
    private const int FRAMES_PER_MIN = 30 * 60;
    [Export] private SpriteNumberControlNode numberControlNode;
    [Export] private Sprite2D progressBar;
    private int framesForRibbonGain = 0;

    private double baseRibbonGainPerMin = 0;
    private BigInteger realRibbonGainPerMin = 0;

    private int prevPixelWidth = 0;

    /// <summary>
    /// Set in _Ready; the static methods reach the node through it.
    /// </summary>
    private static RibbonGainManager instance;
    public override void _Ready() {
        instance = this;
        UpdateCoordinatorNode.instance.AddListener(this);
        PlayerDataManager.AddAttributeListener(this);
    }

    public override void _ExitTree() {
        PlayerDataManager.RemoveAttributeListener(this);
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }

    public void OnUpdate(long frame, float[] input) {
        if(!WorldController.IsWorldUnlocked(3)) {
            return;
        }

        framesForRibbonGain++;
        // The counter resets only after passing FRAMES_PER_MIN, so it runs 1 to 1801 and pays once
        // every 1801 updates.
        if(framesForRibbonGain > FRAMES_PER_MIN) {
            framesForRibbonGain = 0;
            PlayerDataManager.AddCurrency(3, instance.realRibbonGainPerMin);
        }
        
        // Maps the counter onto a 176-pixel bar, e.g. 900 frames gives floor(176*900/1800) = 88
        // pixels. The region is set only when the width changes.
        int pixelWidth = Mathf.FloorToInt(176 * framesForRibbonGain / (float)FRAMES_PER_MIN);
        if(pixelWidth != prevPixelWidth) {
            progressBar.RegionRect = new Rect2(0, 0, pixelWidth, 7);
            prevPixelWidth = pixelWidth;
        }
    }

    public void UpdateBaseSushiGain(double newBaseGain) {
        baseRibbonGainPerMin = newBaseGain;
        UpdateSushiRealGain();
    }

    public static void UpdateSushiMulti() {
        instance.UpdateSushiRealGain();
    }

    public void UpdateSushiRealGain() {
        double currentBaseGainPerMin = baseRibbonGainPerMin;
        //Green shake multi
        currentBaseGainPerMin *= PlayerDataManager.GetGreenShakeMulti();
        //Sushi base multi
        currentBaseGainPerMin *= PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_BASE_MUL);
        //Gacha items to ribbons
        currentBaseGainPerMin *= 1 + GachaOwnedIems.TotalCount * PlayerDataManager.GetAttribute(AttributeIndex.GACHA_ITEMS_TO_RIBBONS);

        currentBaseGainPerMin *= PlayerDataManager.GetJanitorMulti();
        //Universal multi
        currentBaseGainPerMin *= AllCalc.GetUniversalMuli(3);
        // Rounded once here so every payout uses the same whole amount.
        realRibbonGainPerMin = new BigInteger(System.Math.Round(currentBaseGainPerMin));

        numberControlNode.UpdateValue(CurrencyManager.GetBigIntForDisplay(realRibbonGainPerMin), -1);
    }

    public static void AddImmediateMinsOfCurrency(long mins) {
        // Grants mins whole minutes at the current rate without touching the frame counter.
        PlayerDataManager.AddCurrency(3, instance.realRibbonGainPerMin * mins);
    }

    public void OnDraw(long frame, float part) {}
    

    public void OnAttributeUpdate() {
        UpdateSushiRealGain();
    }
}
