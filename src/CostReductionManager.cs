/*
 * Keeps the static costReductionArray of per-game cost multipliers current, each being 1 divided
 * by a product of bonus factors from player attributes, the per-minute accumulation, a golden
 * jackpot bonus and two global factors. Values are recomputed on start, on attribute changes, when
 * the cost reduction jackpot is first seen, and each time the frame counter passes a minute, right
 * after the accumulation is advanced. Listeners are registered in _Ready and removed in _ExitTree.
 */
using Godot;

public partial class CostReductionManager : Node, AttributeChangeListener, LoopListener, JackpotListener
{
    public static double[] costReductionArray = { 1.0, 1.0, 1.0, 1.0, 1.0 };
    /// <summary>
    /// These three arrays run parallel to costReductionArray and the accumulation array: index i
    /// means the same game in each, so all must keep five entries in the same order.
    /// </summary>
    private AttributeIndex[] costReductionAttrib = {AttributeIndex.DARTS_COST_REDUCTION,
        AttributeIndex.SCRATCH_COST_REDUCTION,
        AttributeIndex.PACHI_COST_REDUCTION,
        AttributeIndex.SUSHI_COST_REDUCTION,
        AttributeIndex.GACHA_COST_REDUCTION};

    private AttributeIndex[] secretCostReductionAttrib = {AttributeIndex.SECRET_SALE_A,
        AttributeIndex.SECRET_SALE_B,
        AttributeIndex.SECRET_SALE_C,
        AttributeIndex.SECRET_SALE_D,
        AttributeIndex.SECRET_SALE_E};

    private AttributeIndex[] costReductionPerMinAttrib = {AttributeIndex.DARTS_COST_REDUCTION_PER_MIN,
        AttributeIndex.SCRATCH_COST_REDUCTION_PER_MIN,
        AttributeIndex.PACHI_COST_REDUCTION_PER_MIN,
        AttributeIndex.SUSHI_COST_REDUCTION_PER_MIN,
        AttributeIndex.GACHA_COST_REDUCTION_PER_MIN};

    private const int JACKPOT_COST_REDUCTION_TICKET = 4;

    public const int FRAMES_PER_MIN = 1800;
    private int frames = 0;

    private bool isGolden = false;

    public override void _Ready()
    {
        UpdateCoordinatorNode.instance.AddListener(this);
        PlayerDataManager.AddJackpotListener(this);
        PlayerDataManager.AddAttributeListener(this);
        // The jackpot may have been won before this listener was added, so it is checked once
        // here.
        if (PlayerDataManager.HasGotJackpot(JACKPOT_COST_REDUCTION_TICKET))
        {
            OnJackpot(JACKPOT_COST_REDUCTION_TICKET);
        }
        UpdateValues();
    }

    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
        PlayerDataManager.RemoveJackpotListener(this);
        PlayerDataManager.RemoveAttributeListener(this);
    }

    public void OnDraw(long frame, float part)
    {

    }

    public void OnUpdate(long frame, float[] input)
    {
        frames++;
        // Frames are counted per update, not by wall time; because of >, the first minute fires on
        // update 1801, leaving frames at 1, and later ones every 1800 updates.
        while (frames > FRAMES_PER_MIN)
        {
            frames -= FRAMES_PER_MIN;
            PlayerDataManager.UpdateCostReductionAccumulation(costReductionPerMinAttrib);
            UpdateValues();
        }
    }

    public void OnAttributeUpdate()
    {
        UpdateValues();
    }

    public void UpdateValues()
    {
        double globalMultiplier = 1.0;
        // The sushi bonus is a fraction (its text shows 0.2 as 20%), so 0.2 gives 1.2.
        double bonusReduction = PlayerDataManager.GetAttribute(AttributeIndex.BONUS_COST_REDUCTION);
        globalMultiplier *= 1 + bonusReduction;

        double ngReduction = PlayerDataManager.GetAttribute(AttributeIndex.NG_COST_REDUCTION);
        globalMultiplier *= 1 + (ngReduction / 100.0);

        double[] costReductionAccumulation = PlayerDataManager.GetCostReductionAccumulation();
        for (int i = 0; i < costReductionArray.Length; ++i)
        {
            double costReduction = PlayerDataManager.GetAttribute(costReductionAttrib[i]);
            double costReductionPerMinute = costReductionAccumulation[i];
            double goldenCostReduction = isGolden ? 100 : 0;
            double secretCostReduction = PlayerDataManager.GetAttribute(secretCostReductionAttrib[i]);

            double costReductionMultiplier = 1.0;
            costReductionMultiplier *= (1 + (costReduction / 100.0));
            // Like the sushi bonus, the accumulated per-minute value is already a fraction, not a
            // percent.
            costReductionMultiplier *= (1 + (costReductionPerMinute));
            costReductionMultiplier *= (1 + (goldenCostReduction / 100.0));
            costReductionMultiplier *= (1 + (secretCostReduction / 100.0));
            costReductionMultiplier *= globalMultiplier;

            // Example: a 50 percent game reduction with every other term zero gives a multiplier
            // of 1.5 and a value of about 0.667; adding the golden 100 percent doubles it to 3 and
            // the value to about 0.333.
            double value = 1 / costReductionMultiplier;

            costReductionArray[i] = value;
        }
    }

    public void OnJackpot(int jackpot)
    {
        // The jackpot argument is ignored and the ticket is looked up directly; once isGolden is
        // set, nothing here clears it.
        if (!isGolden && PlayerDataManager.HasGotJackpot(JACKPOT_COST_REDUCTION_TICKET))
        {
            isGolden = true;
            UpdateValues();
        }
    }
}
