/*
 * Holds tuning constants for the pachinko board: the bucket exponent, timing values, dice and card
 * chances, mini-game point tables, and pin XP coefficients.
 */
using Godot;

public class PachiConst
{
	/// <summary>
	/// In PachiCalc.GetScore, bucket type 2 gives a factor of 1.7^2 = 2.89.
	/// </summary>
	public const double BUCKET_BASE_EXP = 1.7;
	public const int NUM_CHANGE_DELAY_CONST = 5;
	public const float PROGRESS_DURATION = 15f;
	public const float DICE_CHANCE = 0.03f;
	public const float CARD_CHANCE = 0.065f;
	public static long[] miniGameBluePoints = new long[] { 1, 2, 3, 5, 10, 25, 100 };
	public static long[] miniGameGreenPoints = new long[] { 5, 25, 100, 200, 500 };
	public const double PIN_COEFF_XP_REQ = 250;
	public const double PIN_EXP_BASE_XP = 4.2;
	public const int JACKPOT_BALL_GEN_RATE_MULTI = 2;
	public const float MINI_GAME_END_ADDITIONAL_WAIT = 2;
}
