/*
 * Draws random gacha items from weighted sets and turns a set's local pick into a global item
 * index. Items of all sets sit in one flat sequence, set after set, so the static tables line up
 * by that global index. _Ready stores the singleton and computes each set's starting offset.
 * GenerateItemForSet then picks a local index by the set's odds and adds that offset. Other
 * classes read the offsets and sizes through instance, so _Ready must run before them.
 */
using Godot;

public partial class GachaItemManager : Node
{
	[Export]
	public Texture2D mysteryIcon;
	[Export]
	public Texture2D[] iconList;
	[Export]
	public int[] itemSetSizeList;
	
	/// <summary>
	/// Rarity tier per global item, grouped by set: 8, 14, 9, 12, 11, 10, 11 and 6 entries, 81 in
	/// total.
	/// </summary>
	public static int[] itemRarities = new int[] { 
		0, 0, 0, 0, 1, 1, 1, 2, //Fish Food
		0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 3, //Star Sprites
		0, 0, 0, 1, 1, 1, 2, 2, 3, //Tricks To Trade
		0, 0, 0, 0, 1, 1, 1, 2, 2, 3, 3, 4, //Geological Gratification
		0, 0, 0, 1, 1, 1, 2, 2, 3, 3, 4, //Small Supporters
		0, 0, 0, 1, 1, 2, 2, 3, 3, 4, //Piggy's Porkins
		0, 0, 1, 1, 2, 2, 3, 3 ,4, 4, 5, //Everyday Tricks
		0, 1, 2, 3, 4, 5, //A Perfect Pull
	};
	
	/// <summary>
	/// Drop weights per set, one row per set and one weight per item of that set. Each row sums to
	/// 100, so a weight reads as a percentage chance; for example, the first item of the first set
	/// drops 40% of the time.
	/// </summary>
	public static int[][] setItemOdds = new int[][] {
		new int[] {40, 14, 10, 10, 8, 8, 6, 4 },
		new int[] {25, 20, 10, 6, 6, 6, 4, 4, 4, 4, 3, 3, 3, 2 },
		new int[] {25, 20, 16, 12, 10, 8, 4, 3, 2 },
		new int[] {20, 14, 13, 10, 10, 8, 8, 6, 5, 3, 2, 1},
		new int[] {20, 20, 16, 10, 10, 8, 6, 4, 3, 2, 1},
		new int[] {30, 25, 12, 10, 10, 4, 4, 2, 2, 1},
		new int[] {25, 25, 15, 10, 7, 6, 4, 3, 2, 2, 1},
		new int[] {60, 25, 8, 4, 2, 1},
	};
	
	/// <summary>
	/// Effect granted by each global item, in the same order as itemRarities (81 entries). Its
	/// length sizes the found-items array in GachaOwnedIems.
	/// </summary>
	public static ItemIndex[] iconToEffectMap = new ItemIndex[] {
		ItemIndex.BOOSTS_DART_GOLD_GAINED_BY_1p5X,
		ItemIndex.BOOSTS_LOTTO_JACKPOT_ODDS_BY_1p77X,
		ItemIndex.BOOSTS_PACHI_TICKETS_GAINED_BY_1p5X,
		ItemIndex.BOOSTS_LOTTO_TICKET_EXP_GAIN_BY_1p5X,
		ItemIndex.INCREASES_FROG_ACCOUNTANT_SPEED_BY_20,
		ItemIndex.INCREASES_RATTLING_GUN_SPEED_BY_40,
		ItemIndex.BOOSTS_GACHA_STUFFING_GAINED_BY_1p5X,
		ItemIndex.BOOSTS_CURRENCY_GAINED_FROM_ALL_ROOMS_BY_1p3X,
		ItemIndex.BOOSTS_LOTTO_MONEY_GAINED_BY_1p5X,
		ItemIndex.REDUCES_THE_TIME_BETWEEN_WHEEL_SPINS_BY_20,
		ItemIndex.PASSIVE_BOOSTS_DART_GOLD_GAINED_BY_1p25X,
		ItemIndex.BOOSTS_DART_GOLD_GAINED_BY_2X,
		ItemIndex.PASSIVE_BOOSTS_DART_GOLD_GAINED_BY_1p5X,
		ItemIndex.START_WITH_5_MORE_BALLS_IN_ETERNAL_FLAME,
		ItemIndex.INCREASES_FROG_ACCOUNTANT_GENERATION_BY_5,
		ItemIndex.PASSIVE_INCREASES_RATTLING_GUN_SPEED_BY_20,
		ItemIndex.BOOSTS_DART_PLATINUM_GAINED_BY_2X,
		ItemIndex.PASSIVE_BOOSTS_CURRENCY_GAINED_FROM_ALL_ROOMS_BY_1p15X,
		ItemIndex.BOOSTS_GACHA_COTTON_GAINED_BY_2X,
		ItemIndex.INCREASES_DART_AUTO_THROW_SPEED_BY_30,
		ItemIndex.PASSIVE_REDUCES_ALL_DART_UPGRADE_COSTS_BY_1_PER_MINUTE,
		ItemIndex.REDUCES_ALL_DART_UPGRADE_COSTS_BY_2_PER_MINUTE,
		ItemIndex.PASSIVE_INCREASES_FROG_ACCOUNTANT_SPEED_BY_10,
		ItemIndex.PASSIVE_BOOSTS_LOTTO_JACKPOT_ODDS_BY_1p5X,
		ItemIndex.START_WITH_5_MORE_BALLS_IN_FROZEN_FURY,
		ItemIndex.PASSIVE_BOOSTS_SUSHI_RIBBONS_GAINED_BY_1p25X,
		ItemIndex.INCREASES_GACHA_TOKEN_GENERATION_BY_100,
		ItemIndex.PASSIVE_REDUCES_ALL_LOTTO_UPGRADE_COSTS_BY_1_PER_MINUTE,
		ItemIndex.INCREASES_SHADOW_REALM_DURATION_BY_1p5X,
		ItemIndex.PASSIVE_BOOSTS_DART_PLATINUM_GAINED_BY_1p5X,
		ItemIndex.REDUCES_ALL_LOTTO_UPGRADE_COSTS_BY_2_PER_MINUTE,
		ItemIndex.BOOSTS_THE_CHANCE_OF_RARE_GACHA_REWARDS_BY_1p1X,
		ItemIndex.BOOSTS_SUSHI_EXP_GAINED_BY_1p5X,
		ItemIndex.START_WITH_5_MORE_BALLS_IN_EMERALD_MINES,
		ItemIndex.BOOSTS_LOTTO_MONEY_GAINED_BY_2X,
		ItemIndex.PASSIVE_INCREASES_FROG_ACCOUNTANT_GENERATION_BY_2,
		ItemIndex.BOOSTS_PACHI_TICKETS_GAINED_BY_2X,
		ItemIndex.PASSIVE_BOOSTS_LOTTO_MONEY_GAINED_BY_1p5X,
		ItemIndex.PASSIVE_INCREASES_DART_AUTO_THROW_SPEED_BY_15,
		ItemIndex.PASSIVE_BOOSTS_DART_DAMAGE_BY_1p25X,
		ItemIndex.PASSIVE_BOOSTS_LOTTO_TICKET_EXP_GAIN_BY_1p25X,
		ItemIndex.REDUCES_ALL_PACHI_UPGRADE_COSTS_BY_2_PER_MINUTE,
		ItemIndex.ALL_PASSIVE_GACHA_GIVE_5_HIGHER_BONUSES,
		ItemIndex.BOOSTS_PACHI_BALL_GENERATION_BY_1p75X,
		ItemIndex.PASSIVE_BOOSTS_LOTTO_MONEY_GAINED_BY_1p25X,
		ItemIndex.BOOSTS_THE_BONUS_OF_ALL_GUMBALLS_BY_1p5X,
		ItemIndex.PASSIVE_INCREASES_SHADOW_REALM_DURATION_BY_1p1X,
		ItemIndex.PASSIVE_BOOSTS_GACHA_STUFFING_GAINED_BY_1p25X,
		ItemIndex.BOOSTS_SUSHI_EXP_GAINED_BY_1p5X,
		ItemIndex.PASSIVE_BOOSTS_PACHI_PEG_EXP_GAINED_BY_1p5X,
		ItemIndex.PASSIVE_INCREASES_GACHA_TOKEN_GENERATION_BY_50,
		ItemIndex.PASSIVE_ALL_PEDESTAL_GACHA_ITEMS_GIVE_5_HIGHER_BONUSES,
		ItemIndex.PASSIVE_REDUCES_ALL_PACHI_UPGRADE_COSTS_BY_1_PER_MINUTE,
		ItemIndex.REDUCES_ALL_SUSHI_UPGRADE_COSTS_BY_2_PER_MINUTE,
		ItemIndex.PASSIVE_BOOSTS_THE_CHANCE_OF_RARE_GACHA_REWARDS_BY_1p02X,
		ItemIndex.PASSIVE_BOOSTS_GACHA_COTTON_GAINED_BY_1p5X,
		ItemIndex.BOOSTS_ALL_SECRET_SHOP_CURRENCY_GAINED_BY_1p5X,
		ItemIndex.PASSIVE_BOOSTS_PACHI_TICKETS_GAINED_BY_1p25X,
		ItemIndex.BOOSTS_SUSHI_EXP_GAINED_BY_1p5X,
		ItemIndex.PASSIVE_REDUCES_THE_TIME_BETWEEN_WHEEL_SPINS_BY_5,
		ItemIndex.PASSIVE_REDUCES_ALL_SUSHI_UPGRADE_COSTS_BY_1_PER_MINUTE,
		ItemIndex.PASSIVE_REDUCES_ALL_GACHA_UPGRADE_COSTS_BY_1_PER_MINUTE,
		ItemIndex.REDUCES_ALL_GACHA_UPGRADE_COSTS_BY_2_PER_MINUTE,
		ItemIndex.PASSIVE_REDUCES_ALL_UPGRADE_COSTS_BY_1_PER_MINUTE,
		ItemIndex.PASSIVE_START_WITH_3_MORE_BALLS_IN_FROZEN_FURY,
		ItemIndex.PASSIVE_BOOSTS_ALL_SECRET_SHOP_CURRENCY_GAINED_BY_1p25X,
		ItemIndex.PASSIVE_BOOSTS_THE_BONUS_OF_ALL_GUMBALLS_BY_1p25X,
		ItemIndex.PASSIVE_BOOSTS_GACHA_STUFFING_GAINED_BY_1p5X,
		ItemIndex.PASSIVE_BOOSTS_PACHI_TICKETS_GAINED_BY_1p5X,
		ItemIndex.PASSIVE_START_WITH_3_MORE_BALLS_IN_EMERALD_MINES,
		ItemIndex.PASSIVE_BOOSTS_PACHI_BALL_GENERATION_BY_1p3X,
		ItemIndex.PASSIVE_START_WITH_3_MORE_BALLS_IN_ETERNAL_FLAME,
		ItemIndex.PASSIVE_BOOSTS_SUSHI_RIBBONS_GAINED_BY_1p5X,
		ItemIndex.PASSIVE_BOOSTS_SUSHI_EXP_GAINED_BY_1p25X,
		ItemIndex.PASSIVE_BOOSTS_CURRENCY_GAINED_FROM_ALL_ROOMS_BY_2X,
		ItemIndex.BOOSTS_PACHI_PEG_EXP_GAINED_BY_2X,
		ItemIndex.BOOSTS_GACHA_STUFFING_GAINED_BY_2X,
		ItemIndex.PASSIVE_ALL_PEDESTAL_GACHA_ITEMS_GIVE_10_HIGHER_BONUSES,
		ItemIndex.BOOSTS_DART_DAMAGE_BY_1p5X,
		ItemIndex.ALL_PASSIVE_GACHA_GIVE_10_HIGHER_BONUSES,
		ItemIndex.PASSIVE_REDUCES_ALL_UPGRADE_COSTS_BY_2_PER_MINUTE,
	};
	
	/// <summary>
	/// Global index of each set's first item, filled in by _Ready.
	/// </summary>
	public int[] itemSetOffsetList;
	
	/// <summary>
	/// Singleton set in _Ready; static callers reach the offsets and sizes through it.
	/// </summary>
	public static GachaItemManager instance;
	
	public override void _Ready()
	{
		instance = this;
		
		// Prefix sums of the set sizes: with sizes 8, 14, 9 the offsets are 0, 8, 22. The third
		// set's items then start at global index 22.
		itemSetOffsetList = new int[itemSetSizeList.Length];
		
		itemSetOffsetList[0] = 0;
		for(int i = 1; i < itemSetSizeList.Length; i++){
			itemSetOffsetList[i] = itemSetOffsetList[i-1] + itemSetSizeList[i-1];
		}
	}
	
	/// <summary>
	/// Returns a global item index for the given set, which must be a valid set number.
	/// </summary>
	public int GenerateItemForSet(int set)
	{
		float rng = GD.Randf(); //random float between 0 and 1
		int itemIndex = GetItemIndexFromRandom(set, rng);
		return itemSetOffsetList[set] + itemIndex;
	}
	
	/// <summary>
	/// Walks the set's weights as a running total and returns the first item whose cumulative
	/// weight exceeds rng scaled to 0–100. For set 0 with rng 0.5, the scaled value is 50: it is
	/// not below 40, but it is below 54, so the result is item 1.
	/// </summary>
	private int GetItemIndexFromRandom(int set, double rng)
	{
		double adjustedRNG = 100.0 * rng;
		int sum = 0;
		for(int i = 0; i < setItemOdds[set].Length; i++)
		{
			sum += setItemOdds[set][i];
			if(adjustedRNG < sum)
			{
				return i;
			}
		}
		// Reached when the scaled value is not below the row total, e.g. GD.Randf returning
		// exactly 1.0 gives 100. The last item is then returned.
		return setItemOdds[set].Length - 1;
	}
}
