/*
 * Holds shared tuning constants for the darts minigame: gravity and floor height, pool count,
 * speed factors, cooldowns, skeleton health scaling and the platinum chance. Because they are
 * const, their values are built into the code that reads them.
 */
using Godot;

public class DartConst
{
	public const float FLOOR_Y = 480;
	public const float ACCEL_GRAV = 0.32f;
	public const float GRAV_COEFF = 0.16f;
	public const float EXTRA_GRAV_COEFF = 0.512f;

	public const int DART_POOLS = 10;

	public const float GOLDEN_DARTLING_SPEED_MULTI = 1.5f;

	public const double MAGIC_COEFF_XP_REQ = 3;
	public const double MAGIC_EXP_BASE_XP = 1.6;

	public const int MARK_MAX = 40;
	public const float PLAYER_ARM_SPEED = 3.7f;
	public const int SHADOW_REALM_COOLDOWN_SEC = 600;

	public const double BASE_SKELETON_HP = 1000;
	public const double EXP_SKELETON_HP = 5;
	public const double SR_MUL_PER_SKELE = 0.5;

	public const double PLATINUM_CHANCE = 0.01;

	public const int GATLING_GOOBER_BASE_COOLDOWN_FRAMES = 100;
}
