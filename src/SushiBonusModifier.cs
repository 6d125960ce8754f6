/// <summary>
/// The attribute each SushiBonusDatabase entry boosts, named for the bonus rather than the
/// attribute; several names can share one attribute.
/// </summary>
public static class SushiBonusModifier
{
    /// <summary>
    /// Each constant is its AttributeIndex member cast to int, so it follows the enum if members
    /// move, and AttributeDefaults.value[MONEY] gives the starting value of 1 that this bonus then
    /// changes.
    /// </summary>
    public const int MONEY = (int)AttributeIndex.DARTS_PERCENT_GOLD;
    public const int MYSTERY = (int)AttributeIndex.SCRATCH_BASE_MUL;
    public const int TICKET = (int)AttributeIndex.PACHI_BASE_MUL;
    public const int MEAT = (int)AttributeIndex.SUSHI_BASE_MUL;
    public const int COTTON = (int)AttributeIndex.GACHA_BASE_MUL;
    public const int LOTTOTOADRATESPEEDBOOST = (int)AttributeIndex.SCRATCH_ACCOUNTANT_SPEED;
    public const int LOTTOMADNESSINGBOOST = (int)AttributeIndex.DARTS_TRIAL_MODE_SCORE_MULTI;
    public const int LOTTOMADNESSLIFEBOOST = (int)AttributeIndex.SCRATCH_B_LIVES;
    public const int DICEONENOMORE = (int)AttributeIndex.DICE_PROTECTION;
    public const int LOTTOTOADWINBOOST = (int)AttributeIndex.SCRATCH_ACCOUNTANT_REWARDS;
    /// <summary>
    /// The three dice bonuses act on the starting ball counts of the red, blue and green bonus
    /// games, which begin at 10, 5 and 5 and end at 0.
    /// </summary>
    public const int RUBYDICEADD = (int)AttributeIndex.PACHI_FLAME_START_COUNT;
    public const int SAPPHIREDICEADD = (int)AttributeIndex.PACHI_FROZEN_START_COUNT;
    public const int JADEDICEADD = (int)AttributeIndex.PACHI_EMERALD_START_COUNT;
    public const int LOTTORATEBOOST = (int)AttributeIndex.SCRATCH_JACKPOT_MUL_CHANCE;
    public const int MONEYPLATINUM = (int)AttributeIndex.DARTS_SECRET_MUL;
    /// <summary>
    /// BONUS_COST_REDUCTION is read as 1 + v with v a fraction, so a total of 0.1 gives a factor of
    /// 1.1.
    /// </summary>
    public const int ALLUPGRADESCHEAPER = (int)AttributeIndex.BONUS_COST_REDUCTION;
    public const int LOTTOHEISTLIFEBOOST = (int)AttributeIndex.SCRATCH_C_LIVES;
    /// <summary>
    /// The four imbue bonuses target separate chances that start at 1/40, 1/60, 1/50 and 1/40;
    /// since a base is multiplied by the product of MUL modifiers, a MUL of 2 on the fire chance
    /// gives 0.025 × 2 = 0.05.
    /// </summary>
    public const int IMBUERATEBOOST = (int)AttributeIndex.DARTS_FIRE_CHANCE;
    public const int IMBUERATEBOOST2 = (int)AttributeIndex.DARTS_GOLD_CHANCE;
    public const int IMBUERATEBOOST3 = (int)AttributeIndex.DARTS_ARCANE_CHANCE;
    public const int IMBUERATEBOOST4 = (int)AttributeIndex.DARTS_POISON_CHANCE;
    public const int GOLDENDARTBONUS = (int)AttributeIndex.DARTS_GOLD_EFFECT;
    public const int DOUBLEMULTBOOST = (int)AttributeIndex.DOUBLE_RIBBON_MULTI;
    public const int PEDESTALBOOST = (int)AttributeIndex.PEDESTAL_BOOST;
    public const int BUCKEROOS = (int)AttributeIndex.SCRATCH_SECRET_MUL;
    public const int MAGICEXP = (int)AttributeIndex.DARTS_MAGIC_DOUBLE_XP_CHANCE;
    public const int SHAKERSAVE = (int)AttributeIndex.FREE_SHAKER_CHANCE;
    public const int WASTELAND = (int)AttributeIndex.SUSHI_XP_GAIN;
    public const int TURBOTICKET = (int)AttributeIndex.PACHI_SECRET_MUL;
    public const int PERFECTOBOOST = (int)AttributeIndex.PERFECTO_MULTI;
    /// <summary>
    /// The attribute divides 100 to give the frames between shots, so a value of 2 means 50 frames
    /// instead of 100.
    /// </summary>
    public const int DARTSTIMEREDUCE = (int)AttributeIndex.DARTS_GATTLING_GOOBER_SPEED;
    public const int MONEYSHADOW = (int)AttributeIndex.DARTS_DMG;
    public const int REDBOW = (int)AttributeIndex.SUSHI_SECRET_MUL;
    public const int GACHACOTTON = (int)AttributeIndex.GACHA_SECRET_MUL;
}
