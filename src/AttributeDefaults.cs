/// <summary>
/// Starting value of every attribute before any upgrade, item, magic, secret, sushi, zenith or
/// gumball modifier. RecalculateAttributes copies these into attributeLevels, adds every ADD
/// modifier, then multiplies by the product of the MUL modifiers. A MUL-only attribute therefore
/// needs a non-zero base. Entries are positional and follow the AttributeIndex enum exactly, one per
/// member before ___LEN (123 in all). Inserting or moving an enum member means updating this table at
/// the same position.
/// </summary>
public static class AttributeDefaults
{
    public static double[] value = new double[]
    {
        0,          // DARTS_COST_REDUCTION: percent bonus, CostReductionManager uses 1 + v/100
        1,          // DARTS_SECRET_MUL: GetPlat multiplies platinum by it; "+25% more" per level
        1,          // DARTS_BASE_GOLD: DartCalc score starts from it; "+$0% more" with +1 = +100%
        1,          // DARTS_PERCENT_GOLD: multiplied into the dart score, so 0 would zero gold
        1,          // DARTS_DMG: Shadow Realm damage per hit, only MUL modifiers
        0,          // DARTS_DMG_MUL_MAGIC_RANK: read as 1 + rank * v
        1,          // DARTS_BULLSEYE_SIZE: ring scale, 0 would leave no ring to hit
        1,          // DARTS_BULLSEYE_COUNT: ring count, index count-1; 1 = the full board
        1,          // DARTS_AUTOTHROW_SPEED: divisor of cooldown; Auto Throw shows 25 / v seconds
        1,          // DARTS_GATTLING_GOOBER_SPEED: frames between shots = 100 / v
        0,          // DARTS_GATTLING_GOOBER_PRECISION: 0 = fully random aim
        1,          // DARTS_TO_THROW: darts per throw; Multi Throw adds "an additional dart"
        10,         // DARTS_SHADOW_REALM_DURATION: seconds per visit; "+1 seconds longer" per level
        0,          // DARTS_DOUBLE_DROP_CHANCE: chance, rolled only when > 0
        0,          // DARTS_TRIPLE_DROP_CHANCE: chance, rolled only when > 0
        0,          // DARTS_QUAD_DROP_CHANCE: chance, rolled only when > 0
        0,          // DARTS_WELL_RESTED_MULTI_PER_STACK: read as 1 + marks * v
        1,          // DARTS_TRIAL_MODE_SCORE_MULTI: multiplied into trial score; "+25% more"
        0,          // DARTS_FIRE_EFFECT: magic XP per fire dart; Fire Darts level 1 gives +1
        0,          // DARTS_GOLD_EFFECT: gold multi; Golden Darts level 1 gives the stated 20x
        0,          // DARTS_ARCANE_EFFECT: extra damage added to a hit
        0,          // DARTS_POISON_EFFECT: poison stacks per hit; Poison Darts level 1 gives 1
        1.0 / 40,   // DARTS_FIRE_CHANCE: "1 in 40 chance" (Fire Darts)
        1.0 / 60,   // DARTS_GOLD_CHANCE: "1 in 60 chance" (Golden Darts)
        1.0 / 50,   // DARTS_ARCANE_CHANCE: "1 in 50 chance" (Arcane Darts)
        1.0 / 40,   // DARTS_POISON_CHANCE: "1 in 40 chance" (Poison Darts)
        0,          // DARTS_IMBUE_MINI_CHANCE_MULTI: minis "can now also be imbued" via Mousey Synergy
        0,          // UNIVERSAL_SLAYER: read as 1 + (skeleton multi - 1) * v
        0,          // SCRATCH_COST_REDUCTION: percent bonus, 1 + v/100
        1,          // SCRATCH_SECRET_MUL: buckaroos = 100 * v; "+5% more" per level
        1,          // SCRATCH_BASE_MUL: multiplied into ticket prizes; "+10% more money"
        3,          // SCRATCH_A_SIZE_X: orange columns (+1 per level, max 7)
        3,          // SCRATCH_A_SIZE_Y: orange rows (+1 per level, max 2); jackpots need 3 tiles
        3,          // SCRATCH_B_SIZE_X: green columns, odd so the start tile is the middle (+2 per level)
        3,          // SCRATCH_B_SIZE_Y: green rows (+1 per level, max 3)
        3,          // SCRATCH_B_LIVES: ticket ends at 0; 1 already shows the low-HP colour
        1,          // SCRATCH_B_BASE_VAL: treasure worth (tier + 1) * v; "+150%" per +1.5
        3,          // SCRATCH_C_SIZE_X: purple columns (+1 per level, max 8)
        2,          // SCRATCH_C_SIZE_Y: purple rows; 6 gem rows exist, Heightened adds up to 4
        3,          // SCRATCH_C_LIVES: ticket ends at 0; fail sound is chosen for 2, 1, 0 lives left
        0.008,      // SCRATCH_C_MASTER_GEM_CHANCE: chance once unlocked; +0.002 is shown as +25%
        3,          // SCRATCH_D_SIZE_X: blue columns (+1 per level, max 7)
        0.01,       // SCRATCH_D_AUTOWIN_CHANCE: chance once unlocked; +0.002 is shown as +20%
        3,          // SCRATCH_E_SIZE_X: grey columns (+1 per level, max 7)
        2,          // SCRATCH_E_SIZE_Y: grey rows (+1 per level, max 4)
        0.01,       // SCRATCH_ACCOUNTANT_REWARDS: share of best wins paid; ROTH IRA adds +1% each
        1,          // SCRATCH_ACCOUNTANT_SPEED: timer rate; Accountant shows 30 / v seconds
        1,          // SCRATCH_JACKPOT_MUL_CHANCE: jackpot chance = v / 35; "+50%" per +0.5
        1,          // SCRATCH_XP_GAIN_MUL: multiplied into ticket XP; "25% more" per +0.25
        0,          // SCRATCH_LEVEL_TO_MONEY_MUL: read as 1 + v * total ticket level
        0,          // GACHA_UNLOCKED_CAPSULE: highest unlocked set index; set 0 is open, 7 unlocks
        0,          // GACHA_COST_REDUCTION: percent bonus, 1 + v/100
        8,          // GACHA_INVENTORY: bag slots; bag indices stop at pedestal offset 64 = 8 + 56 levels
        1,          // GACHA_SECRET_MUL: multiplied into cotton value; "+25% more"
        1,          // GACHA_BASE_MUL: multiplied into stuffing value
        1,          // GACHA_QUARTER_GEN: token bar fill rate; "+5% faster"
        0,          // GACHA_RARE: gumball rarity level; 0 always gives gumball 0
        0,          // GACHA_SLOT_BONUS: bonus, no modifier or reader
        0,          // GACHA_ACTIVE_BONUS: "+$0% higher bonuses" for pedestal items, power x (1 + v)
        0,          // GACHA_PASSIVE_BONUS: "+$0% higher bonuses" for passive items, power x (1 + v)
        4,          // PACHI_ROWS: peg rows; MAX_PACHI_ROWS 16 = 4 + 12 Bigger Machine levels
        0,          // PACHI_COST_REDUCTION: percent bonus, 1 + v/100
        1,          // PACHI_SECRET_MUL: multiplied into turbo tickets; "+5%"
        1,          // PACHI_BASE_MUL: multiplied into ticket score; "+3% Ticket Gain"
        1,          // PACHI_BASE_VAL: ticket score starts from it, no modifier
        1,          // PACHI_BALLS_UNLOCKED: ball kinds; plain ball only, 9 upgrades add the rest
        1,          // PACHI_BALL_GEN_RATE: bar rate, "at rate 1 a payout comes every 15 seconds"
        1,          // PACHI_BALL_GEN_COUNT: balls per bar fill; "+1 more balls" per level
        10,         // PACHI_FLAME_START_COUNT: red bonus game balls, game ends at 0
        5,          // PACHI_FROZEN_START_COUNT: blue bonus game balls, game ends at 0
        5,          // PACHI_EMERALD_START_COUNT: green bonus game balls, game ends at 0
        1,          // PACHI_PIN_XP_GAIN: peg XP per hit, truncated to long; "+10% more EXP"
        0,          // PACHI_RED_DICE_GAIN: extra red balls per lit slot, used when > 0
        0,          // PACHI_BLUE_DICE_EXTRA_PORTAL: extra portal switch and ball count, 0 = off
        0.5,        // PACHI_GREEN_DICE_SURVIVE_CHANCE: inward bounce chance; the upgrade text shows 0.5 + bonus
        0,          // PACHI_MEGA_XP_MUL: crit XP multiple; Critical Hit level 1 gives 1000x
        0,          // SUSHI_COST_REDUCTION: percent bonus, 1 + v/100
        1,          // SUSHI_SECRET_MUL: red bows = (tier + 1) * v; "+10% more"
        1,          // SUSHI_BASE_MUL: multiplied into ribbon gain; "+1% Ribbons"
        1,          // SUSHI_COOLDOWN_REDUCTION: wheel timer rate clamped 1..2; 1 = a spin every 5 minutes
        1,          // SUSHI_XP_GAIN: sushi XP per creation; Knowledge System gives "+1 EXP"
        0,          // SUSHI_EXTRA_SHAKE_CHANCE: chance, rolled only when > 0
        10,         // SUSHI_FUEL_PER_MINUTE: fuel rate, truncated per tick; cap must reach tier 0 cost 10
        1,          // SUSHI_FUEL_MULTI: multiplied into fuel rate; knowledge "+$0% extra Fuel"
        1,          // SUSHI_FUEL_MAX_FROM_RATE: max fuel = rate * v; "+10% capacity" per +0.1
        1,          // SUSHI_SAFFRON_SHAKER_Q: saffron multi rolls 1 to 1 + 2v; 0 would always give 1
        0,          // WHEEL_DOUBLE_SPIN_CHANCE: chance of 2 spins
        0,          // DARTS_MAGIC_DOUBLE_XP_CHANCE: chance, rolled only when > 0
        0,          // DARTS_COST_REDUCTION_PER_MIN: fraction accumulated every minute
        0,          // SCRATCH_COST_REDUCTION_PER_MIN: fraction accumulated every minute
        0,          // GACHA_COST_REDUCTION_PER_MIN: fraction accumulated every minute
        0,          // PACHI_COST_REDUCTION_PER_MIN: fraction accumulated every minute
        0,          // SUSHI_COST_REDUCTION_PER_MIN: fraction accumulated every minute
        0,          // SECRET_SALE_A: percent bonus, 1 + v/100
        0,          // SECRET_SALE_B: percent bonus, 1 + v/100
        0,          // SECRET_SALE_C: percent bonus, 1 + v/100
        0,          // SECRET_SALE_D: percent bonus, 1 + v/100
        0,          // SECRET_SALE_E: percent bonus, 1 + v/100
        0,          // SCRATCH_ACCOUNTANT_10x_CHANCE: chance of a 10x payout
        0,          // FREE_SHAKER_CHANCE: chance, 0 is never free
        1,          // PERFECTO_CHANCE_MUL: multiplied into the perfecto chance; "$0x higher"
        0,          // DICE_PROTECTION: flag, > 0 removes rolling a 1
        0,          // BONUS_COST_REDUCTION: fraction, 1 + v
        2,          // DOUBLE_RIBBON_MULTI: blue slots "generate 2x Ribbons"
        2,          // PERFECTO_MULTI: perfecto doubles the Knowledge bonus; the sushi bonus says "3x instead of just 2x"
        0,          // PEDESTAL_BOOST: extra pedestal ranks, used when > 0
        0,          // GACHA_QUARTER_SAVE: chance, rolled only when > 0
        0,          // DOUBLE_GUMBALL: chance, rolled only when > 0
        1,          // GACHA_GUMBALL_MULTI: gumball power = 0.01 * level * v
        0,          // GACHA_ITEMS_TO_GOLD: read as 1 + item count * v
        0,          // GACHA_ITEMS_TO_DOLLARS: read as 1 + item count * v
        0,          // GACHA_ITEMS_TO_STUFFING: read as 1 + item count * v
        0,          // GACHA_ITEMS_TO_TICKETS: read as 1 + item count * v
        0,          // GACHA_ITEMS_TO_RIBBONS: read as 1 + item count * v
        1,          // GACHA_BASE_VAL: multiplied into stuffing value; "+2% more"
        1,          // BOTH_BAR_FILL_RATE_MULTI: multiplied into ball and token bar rates; "+10%"
        1,          // PACHI_MINI_GAME_SCORE_MUL: multiplied into bonus game points, only MUL modifiers
        0.005,      // PACHI_BUBBA_LAUNCH_CHANCE: chance per frame (30 fps), only MUL modifiers
        1,          // PACHI_POKER_REWARD_MULTI: multiplied into poker reward seconds, only MUL modifiers
        0,          // PACHI_PORTAL_MOVE: spaces; Portable Portal level 1 gives 1
        1,          // GACHA_TOKEN_GAIN: tokens per full bar, floored
        0,          // NG_COST_REDUCTION: percent bonus, 1 + v/100
        0,          // NG_SECRET_COST_REDUCTION: percent bonus, 1 + v/100
    };
}
