/*
 * Simulates thrown darts as pooled numeric records and scores them when they land. CreateDart
 * picks a dart kind and CreateInstance solves its parabolic flight ahead of time, storing eight
 * floats per dart in one of ten per-kind arrays. OnUpdate runs the game-frame logic: it waits
 * until each dart's precomputed flight time has passed, then scores it according to the current
 * DartModeControl mode and hands it to the stuck or fading pools. OnDraw only replays the same
 * motion formula at interpolated frames, adding the post-impact wiggle and sparkles. Both read the
 * same record layout, so any change to the stored fields must be made in all three methods.
 */
using Godot;
using System;
using System.Linq;
using System.Collections.Concurrent;

public partial class DartPoolNode : ObjectPoolArrayNode<DrawImplRenderingServer> {
	private float CANVAS_HEIGHT_PLUS_BUFFER = 480 + 110.0f;

	[Export] protected int[] zIndex = new int[]{
		6, 3
	};
	[Export] protected Texture2D[] itemTexture;

	private static Color[] SparkleColors = new Color[]{
		new Color(1.8f, 0.9f, 0.2f, 1f),
		new Color(1.8f, 0, 0.8f, 1f),
		new Color(2f, 0.5f, 0.25f, 1f),
		new Color(0.4f, 1.6f, 0.2f, 1f),
	};

	private const float MINI_DART_VALUE = 0.25f;
	[Export] private StuckDartPoolNode stuckDartPoolNode;
	[Export] private FadingDartPoolNode fadingDartPoolNode;
	[Export] private SpriteNumberPoolNode shadowNumberPoolNode;
	[Export] private SpriteNumberPoolNode trialsNumberPoolNode;
	[Export] private GoldFallingPoolNode goldPoolNode;
	[Export] private SparklePoolNode sparklePoolNode;
	[Export] private ShadowRealmManager shadowRealmManager;
	[Export] private MagicManager magicManager;
	[Export] private DartBottle dartBottle;

	private int bullseyeCombo = 0;
	private int trialCombo = 0;

    private long bestDartTargetHit = 0;

	private float speed = 21f;
	private float endXVarPx = 8f;
	private const float WIGGLE_STR = 0.32f;
	private const float WIGGLE_FRAMES = 12f;
	private const float WIGGLE_LOSS = 0.1f;
	private const float WIGGLE_START = 1.2f;
    private const int GOLD_OFFSET = 2;
    private const int ARCANE_OFFSET = 4;
    private const int FIRE_OFFSET = 6;
    private const int POISON_OFFSET = 8;

	/// <summary>
	/// Pool index is the dart kind: even indices are full darts, odd ones minis, and index/2 picks
	/// plain, gold, arcane, fire or poison. Full darts get +10, so index 0 draws at 13 and index 9
	/// at 11, keeping every full dart above every mini.
	/// </summary>
	public override DrawImplRenderingServer CreateObjectPoolDraw( int size, Node2D parent, int index ) {
		int type = index % 2;
		int level = Mathf.FloorToInt(index / 2);
		int zIndexValue = 3 + (2 * level) + ((1 - type) * 10);
		return new DrawImplRenderingServer(size, parent, itemTexture[index], zIndexValue);
	}

	public override int GetStartingSize() {
		return 10;
	}

	/// <summary>
	/// Record layout: 0–1 start position, 2–3 per-frame velocity, 4 spawn frame, 5 flight time in
	/// frames, 6 per-frame nudge added to Y, 7 state flag (0 missed the plane, 1 reaches the plane,
	/// 2 scored and wiggling).
	/// </summary>
	public override int GetDataStride() {
		return 8;
	}

	/// <summary>
	/// Ten arrays, one per kind: five kinds times normal and mini.
	/// </summary>
	public override int GetArrayCount() {
		return 10;
	}

	/// <summary>
	/// Builds the pool index as mini bit plus a kind offset; trial mode always throws plain darts.
	/// </summary>
	public void CreateDart( bool isMini, Vector2 pos, Vector2 velocity, float frame ) {
		int typeOffset = isMini ? 1 : 0;
		if (DartModeControl.currentMode != DartModeControl.MODE_TR) {
			// Bonus chance for minis
			double bonusChance = 1.0;
			if (isMini) {
				bonusChance = PlayerDataManager.GetAttribute(AttributeIndex.DARTS_IMBUE_MINI_CHANCE_MULTI);
			}

			// bonus chance for early magic experience
			long magicRank = PlayerDataManager.GetMagicRank();
			double magicRankChanceMulti = 1.0;
			// Only full darts get this boost, and it feeds the fire roll alone: rank 0 gives 7,
			// rank 1 gives 5, rank 2 gives 3.
			if (!isMini && magicRank < 3L) {
				// 7x chance -> 5x ->3x ->1x
				magicRankChanceMulti = 7 - 2 * magicRank;
			}

			// Golden dart chance
			double goldChance = bonusChance * PlayerDataManager.GetAttribute(AttributeIndex.DARTS_GOLD_CHANCE);
			// Until the golden dart tutorial counter is raised, a full dart's gold chance is fixed
			// at 0.2 regardless of the attribute.
			if (!isMini && PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_GOLDEN_DART) <= 0) {
				goldChance = 0.2;
			}

			// Each kind rolls its own random number in a fixed order (fire, gold, arcane, poison),
			// and the first success wins. A later kind's real odds are therefore reduced by the
			// earlier kinds' chances.
			if (
				PlayerDataManager.GetMagicUpgLevel(MagicUpgIndex.MagicFireDarts) > 0
				&& GD.Randf() < bonusChance * PlayerDataManager.GetAttribute(AttributeIndex.DARTS_FIRE_CHANCE) * magicRankChanceMulti
			) {
				typeOffset += FIRE_OFFSET;
			} else if (
				PlayerDataManager.GetMagicUpgLevel(MagicUpgIndex.MagicGoldenDarts) > 0
				&& GD.Randf() < goldChance
			) {
				typeOffset += GOLD_OFFSET;
				// Counting a golden dart here ends the forced 0.2 chance above on later throws.
				PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_GOLDEN_DART, 1);
			} else if (
				PlayerDataManager.GetMagicUpgLevel(MagicUpgIndex.MagicArcaneDarts) > 0
				&& GD.Randf() < bonusChance * PlayerDataManager.GetAttribute(AttributeIndex.DARTS_ARCANE_CHANCE)
			) {
				typeOffset += ARCANE_OFFSET;
			} else if (
				PlayerDataManager.GetMagicUpgLevel(MagicUpgIndex.MagicPoisonDarts) > 0
				&& GD.Randf() < bonusChance * PlayerDataManager.GetAttribute(AttributeIndex.DARTS_POISON_CHANCE)
			) {
				typeOffset += POISON_OFFSET;
			}
		}
		CreateInstance(typeOffset, pos, velocity, frame);
	}

	/// <summary>
	/// Sweeps launch angles from -π/3 up to π/2 in 0.002 rad steps, using the largest random X
	/// spread, and prints the angles whose landing point scores. It repeats CreateInstance's
	/// landing math but skips the floor check.
	/// </summary>
	private void DEBUG_getMaxAngles(Vector2 pos) {
		for (var angle = -Mathf.Pi/3; angle < Mathf.Pi/2; angle += 0.002f) {
			Vector2 velocity = speed * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			float endXRand = 1f; // rand 1
			float itemOffset = itemTexture[0].GetWidth()/2;
			float xTime = (DartManager.instance.GetTargetPlaneX() - pos.X - itemOffset + (0.5f + endXRand) * endXVarPx) / velocity.X;
			Vector2 actualDestination = pos + xTime * velocity;
			actualDestination.Y += 0.16f * xTime * xTime; // gravity 0.16f
			float dartRadians = Mathf.Atan2(velocity.Y + WIGGLE_STR * xTime, velocity.X);
			float yOffset = DartManager.instance.GetNudgeOffset(actualDestination, dartRadians);
			actualDestination.Y += yOffset;
			var hitTarget = DartManager.instance.GetBullseyeHit(actualDestination, dartRadians);
			if (hitTarget >= 0) { // 0 = inner, -1 = miss
				GD.PrintErr("A ",angle, " B ", DartManager.instance.GetTargetPlaneX(), ",", actualDestination.X, ",", actualDestination.Y, " C ", hitTarget);
			}
		};
	}

	private void CreateInstance( int type, Vector2 pos, Vector2 velocity, float frame ) {
		// The incoming velocity is scaled by speed, so callers pass a direction-like vector.
		velocity *= speed;
		float itemOffset = itemTexture[type].GetWidth()/2;
		// Frames until the dart's tip reaches the target plane X, pushed 4 to 12 px past it by the
		// random spread on endXVarPx.
		float xTime = (DartManager.instance.GetTargetPlaneX() - pos.X - itemOffset + (0.5f + GD.Randf()) * endXVarPx) / velocity.X;
		float gravity = 0.16f;
		float quadA = gravity;
		float quadB = velocity.Y;
		float quadC = pos.Y - 480f;
		// Positive root of 0.16t² + vy·t + (y − 480) = 0, the frame at which the dart falls to Y
		// 480. When the start Y is above 480, c is negative, so the discriminant is positive.
		float posXTime = (-quadB + Mathf.Sqrt(quadB*quadB-4.0f*quadA*quadC)) / (2.0f*quadA);
		float time;
		float offset = 0.0f;
		float isInFlightFlag = 0f;
  
		// Whichever event comes first decides the outcome: reaching the plane before the floor
		// means a candidate hit.
		if (xTime < posXTime) {
			// dart hits the target plane
			time = xTime;
			Vector2 actualDestination = pos + time * velocity;
			actualDestination.Y += gravity * time * time; // gravity 0.16f
			// account for wiggle
			float dartRadians = Mathf.Atan2(velocity.Y + WIGGLE_STR * time, velocity.X);
			// Dividing by time turns the nudge into a per-frame term, so offset·t in the motion
			// formula adds exactly the nudge at impact.
			offset = DartManager.instance.GetNudgeOffset(actualDestination, dartRadians) / time;
			isInFlightFlag = 1f;
		} else {
			// dart misses and goes into purgatory
			time = posXTime;
		}
		// If the pool data is missing the dart is dropped, but CreateDart's rolls and the tutorial
		// counter update have already happened.
		if (poolDataArray == null || poolDataArray[type] == null) {
			return; // dart pool has not generated the data object yet
		}
		poolDataArray[type].CreateInstance(new float[]{pos.X, pos.Y, velocity.X, velocity.Y, frame, time, offset, isInFlightFlag});
	}

	public override void OnUpdate( long frame, float[] input ) {
		for (int type = 0; type < poolDataArray.Length; type ++) {
			int dataCount = poolDataArray[type].count;
			var poolData = poolDataArray[type].GetData();
			// Iterating from the end lets DeleteInstance(i) remove the current record without
			// disturbing indices not yet visited.
			for (var i = dataCount-1; i >= 0; i--) {
				float gameFrames = frame - poolData[DATA_STRIDE * i + 4];
				if (gameFrames >= Mathf.Ceil(poolData[DATA_STRIDE * i + 5])) {
					// Flag values below 2 have not been scored yet. A scored dart waits until
					// WIGGLE_FRAMES (12) more frames have passed and is then turned into a stuck
					// dart.
					bool passedForRemoval = poolData[DATA_STRIDE * i + 7] < 2f;
					bool wiggleFinished = gameFrames >= Mathf.Ceil(poolData[DATA_STRIDE * i + 5]) + WIGGLE_FRAMES;
					if (passedForRemoval || wiggleFinished) {
						// Evaluates the position at the exact flight time rather than at the
						// ceiled frame, matching where OnDraw froze the dart.
						gameFrames = poolData[DATA_STRIDE * i + 5];
						Vector2 pos = new Vector2(
							poolData[DATA_STRIDE * i] + poolData[DATA_STRIDE * i + 2] * gameFrames,
							poolData[DATA_STRIDE * i + 1] + poolData[DATA_STRIDE * i + 3] * gameFrames + 0.16f * gameFrames * gameFrames + poolData[DATA_STRIDE * i + 6] * gameFrames
						);
						// Adding 0.32·t to vy is the derivative of vy·t + 0.16t², so the angle
						// follows the tangent of the gravity arc, ignoring the nudge.
						float radians = Mathf.Atan2(poolData[DATA_STRIDE * i + 3] + WIGGLE_STR * gameFrames, poolData[DATA_STRIDE * i + 2]);
						// delete dart that passed through
						if (DartModeControl.currentMode == DartModeControl.MODE_SR) {
							double NO_TARGET = -1;
							var yDestination = pos.Y;
							// Didn't hit anything if this y is past the ceiling
							var targetHit = yDestination < 540 ? DartManager.instance.GetBullseyeHit(pos, radians) : NO_TARGET;

							if (targetHit >= 0) { // 0 = inner, -1 = miss
								double arcane = 0;
								// Arcane darts (types 4 and 5) feed their effect into the damage
								// calculation. Poison darts (types 8 and 9) add poison to the
								// target instead.
								if (type == (ARCANE_OFFSET+1) || type == ARCANE_OFFSET) {
									arcane = Mathf.RoundToInt(PlayerDataManager.GetAttribute(AttributeIndex.DARTS_ARCANE_EFFECT));
								} else if (type == (POISON_OFFSET+1) || type == POISON_OFFSET) {
									shadowRealmManager.AddPoison(
										Mathf.RoundToInt(PlayerDataManager.GetAttribute(AttributeIndex.DARTS_POISON_EFFECT))
									);
								}
								long dmg = DartCalc.GetDmg(shadowRealmManager, arcane);
								shadowRealmManager.DoDamage(dmg);
								shadowNumberPoolNode.CreateInstance(pos + new Vector2(-8f, -36f),
									frame,
									SpriteNumberManager.StringToIndexArray(CurrencyManager.GetBigIntForDisplay(dmg))
								);
								PlayAudio(Sfx.DARTS_SR_HIT, ((type % 2) == 1) ? 0.5f : 1.0f, 1);
							}
							fadingDartPoolNode.CreateInstance(type, pos.X, pos.Y, radians, frame);
							poolDataArray[type].DeleteInstance(i);
						} else if (wiggleFinished) {
							stuckDartPoolNode.CreateInstance(type, pos, radians);
							poolDataArray[type].DeleteInstance(i);
						// add score to trial mode
						} else if (DartModeControl.currentMode == DartModeControl.MODE_TR) {
							double NO_TARGET = -1;
							var yDestination = pos.Y;
							// Didn't hit anything if this y is past the ceiling
							var targetHit = yDestination < 540 ? DartManager.instance.GetBullseyeHit(pos, radians) : NO_TARGET;
							// Score grows by 1.5 per ring. For example, ring 2 gives 2.25, rounded
							// up to 3 and then multiplied; a miss (-1) gives 0 and still
							// registers.
							double dmg = (targetHit < 0) ? 0 : Mathf.Pow(1.5, targetHit);
							checkBestDartTargetHit((long)targetHit);
							long roundedScore = (long)Math.Ceiling(Math.Ceiling(dmg) * PlayerDataManager.GetAttribute(AttributeIndex.DARTS_TRIAL_MODE_SCORE_MULTI));
							//gold depends on enabling trial mode upgrade, secret shop gives it immediately
							bool isBullseye = false;
							if (dmg > 0) {
								// Only the ring index equal to the bullseye count minus one counts
								// as a bullseye.
								isBullseye = (targetHit == PlayerDataManager.GetAttribute(AttributeIndex.DARTS_BULLSEYE_COUNT) - 1);
								if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsSecretShop) > 0) {
									goldPoolNode.SpawnGold(pos.X, pos.Y, frame, roundedScore, isBullseye, shouldActuallyBePlatinum: true);
								} else {
									DartModeControl.trialModeManager.QueueGold(pos.X, pos.Y, (float)dmg, isBullseye);
								}
							}
							// Add to the check
							DartModeControl.trialModeManager.RegisterHit((long)roundedScore);
							trialsNumberPoolNode.CreateInstance(pos + new Vector2(49f, -16f),
								frame,
								SpriteNumberManager.StringToIndexArray(CurrencyManager.GetBigIntForDisplay(roundedScore))
							);
							if (dmg > 0) {
								poolData[DATA_STRIDE * i + 7] = 2f; // extend wiggle duration
								// Uses the combo from before this hit, so only a second or later
								// consecutive bullseye counts. Pitch then rises by 0.2 per extra
								// bullseye: combo 2 gives 1.2, and it is capped at 2.0.
								var breakBullseyeCombo = isBullseye && trialCombo > 0;
								trialCombo = isBullseye ? (trialCombo + 1) : 0;
								if (breakBullseyeCombo) {
									var pitchUpRatio = Utils.clamp((trialCombo - 1) * 0.2f, 0, 1f);
									PlayAudio(Sfx.DARTS_CONSECUTIVE_BULLSEYE, 1.0f, 1.0f + pitchUpRatio);
								} else if (isBullseye) {
									PlayAudio(Sfx.DARTS_BULLSEYE_HIT, 1.0f, 1.0f);
								} else {
									PlayAudio(Sfx.DARTS_REGULAR_HIT, 1.0f, 1.0f);
								}
							} else {
								fadingDartPoolNode.CreateInstance(type, pos.X, pos.Y, radians, frame);
								HitDartBottle();
								PlayAudio(Sfx.DARTS_BOTTLE_METAL, 1.0f, 1.0f);
								poolDataArray[type].DeleteInstance(i);
							}
						} else {
							double NO_TARGET = -1;
							var yDestination = pos.Y;
							// Didn't hit anything if this y is past the ceiling
							var targetHit = yDestination < 540 ? DartManager.instance.GetBullseyeHit(pos, radians) : NO_TARGET;
							if (targetHit >= 0) { // 0 = inner, -1 = miss
								checkBestDartTargetHit((long)targetHit);
								// Gold value is 1.5^ring, times 0.25 for minis and times the gold
								// effect for gold darts (types 2 and 3).
								var bullseyeExponent = Mathf.Pow(1.5, targetHit);
								double dartGoldMulti = 1.0;
								bool isBullseye = targetHit == PlayerDataManager.GetAttribute(AttributeIndex.DARTS_BULLSEYE_COUNT) - 1;
								if ((type % 2) == 1) {
									dartGoldMulti *= MINI_DART_VALUE;
								}
								if (type == (GOLD_OFFSET+1) || type == GOLD_OFFSET) {
									dartGoldMulti *= PlayerDataManager.GetAttribute(AttributeIndex.DARTS_GOLD_EFFECT);
								}
								poolData[DATA_STRIDE * i + 7] = 2f; // extend wiggle duration
								var dropsGold = 1;
								double doubleDropChance = PlayerDataManager.GetAttribute(AttributeIndex.DARTS_DOUBLE_DROP_CHANCE);
								// Only plain full darts (type 0) without the multi-throw upgrade
								// earn the combo bonus drop, which needs an earlier bullseye in
								// the streak.
								bool breakBullseyeCombo = isBullseye && type == 0 && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsMultiThrow) <= 0 && bullseyeCombo > 0;
								// Drop rolls chain: a triple roll happens only after a double
								// succeeds, and a quad only after a triple, so at most four gold
								// drops.
								if (breakBullseyeCombo || (doubleDropChance > 0 && GD.Randf() < doubleDropChance)) {
									dropsGold ++;
									double tripleDropChance = PlayerDataManager.GetAttribute(AttributeIndex.DARTS_TRIPLE_DROP_CHANCE);
									if (tripleDropChance > 0 && GD.Randf() < tripleDropChance) {
										dropsGold ++;
										double quadDropChance = PlayerDataManager.GetAttribute(AttributeIndex.DARTS_QUAD_DROP_CHANCE);
										if (quadDropChance > 0 && GD.Randf() < quadDropChance) {
											dropsGold ++;
										}
									}
								}
								if (type == 0) {
									bullseyeCombo = isBullseye ? (bullseyeCombo + 1) : 0;
								}
								if (breakBullseyeCombo) {
									var pitchUpRatio = Utils.clamp((bullseyeCombo - 1) * 0.2f, 0, 1f);
									PlayAudio(Sfx.DARTS_CONSECUTIVE_BULLSEYE, 1.0f, 1.0f + pitchUpRatio);
								} else if (isBullseye) {
									PlayAudio(Sfx.DARTS_BULLSEYE_HIT, ((type % 2) == 1) ? 0.5f : 1.0f, 1);
								} else {
									PlayAudio(Sfx.DARTS_REGULAR_HIT, ((type % 2) == 1) ? 0.5f : 1.0f, 1);
								}
								// Each extra drop is lowered by 1 px. After a combo bonus, the
								// drops after the first use one ring less (ring 5 pays 1.5^4),
								// with Max keeping the exponent at 0 or above.
								for (int d = 0; d < dropsGold; d ++) {
									if (breakBullseyeCombo && d > 0) {
										// only the first gold counts as bullseye
										isBullseye = false;
										bullseyeExponent = Mathf.Pow(1.5, Math.Max(0, targetHit-1));
									}
									goldPoolNode.SpawnGold(pos.X, pos.Y + d, frame, (float)(dartGoldMulti * bullseyeExponent), isBullseye, shouldActuallyBePlatinum: false);
								}
								// Fire darts (types 6 and 7) grant magic XP on any scoring hit.
								if (type == (FIRE_OFFSET+1) || type == FIRE_OFFSET) {
									magicManager.AddMagicXp();
								}
							} else {
								fadingDartPoolNode.CreateInstance(type, pos.X, pos.Y, radians, frame);
								HitDartBottle();
								PlayAudio(Sfx.DARTS_BOTTLE_METAL, 1.0f, 1.0f);
								poolDataArray[type].DeleteInstance(i);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// checks if the given target is a new best hit
	/// if so, it checks if any achievements got unlocked and saves the new best hit
	/// </summary>
	/// <param name="targetHit"></param>
    private void checkBestDartTargetHit(long targetHit) {
		//do it here to minimize calls
        if (targetHit > bestDartTargetHit) {
			// Every threshold between the old and new best unlocks, so a jump from 2 to 5 grants
			// red, purple and blue. The best is held only in this field, starting at 0.
			if (targetHit >= 3 && bestDartTargetHit < 3)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_RED);
			if (targetHit >= 4 && bestDartTargetHit < 4)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_PURPLE);
			if (targetHit >= 5 && bestDartTargetHit < 5)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_BLUE);
			if (targetHit >= 6 && bestDartTargetHit < 6)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_YELLOW);
			if (targetHit >= 7 && bestDartTargetHit < 7)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_GREEN);
			if (targetHit >= 8 && bestDartTargetHit < 8)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_ORANGE);
			if (targetHit >= 9 && bestDartTargetHit < 9)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_ROYAL);
			if (targetHit >= 10 && bestDartTargetHit < 10)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_10);
			if (targetHit >= 11 && bestDartTargetHit < 11)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_11);
			if (targetHit >= 12 && bestDartTargetHit < 12)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_12);
			if (targetHit >= 13 && bestDartTargetHit < 13)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_13);
			if (targetHit >= 14 && bestDartTargetHit < 14)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_14);
			if (targetHit >= 15 && bestDartTargetHit < 15)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_15);
			if (targetHit >= 16 && bestDartTargetHit < 16)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_16);
			if (targetHit >= 17 && bestDartTargetHit < 17)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_17);
			if (targetHit >= 18 && bestDartTargetHit < 18)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_18);
			if (targetHit >= 19 && bestDartTargetHit < 19)
				AchievementManager.UnlockAchievement(Achievement.BULLSEYE_19);
			bestDartTargetHit = targetHit;
		}
    }

	/// <summary>
	/// Missed darts of every mode route through here to the bottle.
	/// </summary>
	private void HitDartBottle() {
		dartBottle.OnHit();
	}

    /// <summary>
    /// MUST be an enum. This prevent slamming of sound with weird names. Just add a Sfx enum if
    /// you need more. Run playAudio with custom Sfx. Don't play audio in different scripts.
    /// </summary>
    private void PlayAudio(Sfx audioSfx, float volume, float pitch = 1.0f) {
		if (WorldController.CURRENT_WORLD != 0) {
            return; // Dart is currently in arcade
        }
        AudioManager.PlayAudio(audioSfx, volume, pitch);
    }

	public override void OnDraw( long frame, float percentage ) {
		if (WorldController.CURRENT_WORLD != 0) {
			return; // Dart is currently in arcade, do not update visual
		}
		for (int type = 0; type < poolDataArray.Length; type ++) {
			int dataCount = poolDataArray[type].count;
			var poolData = poolDataArray[type].GetData();
			var spriteItems = poolDrawArray[type].GetSpriteList();
			for (int i = 0; i < dataCount; i ++) {
				// Adding percentage gives a fractional frame, so motion is smooth between fixed
				// game updates.
				float gameFrames = frame - poolData[DATA_STRIDE * i + 4] + percentage;
				float wiggleFrames = 0;
				// Past the flight time the position freezes at impact, and the surplus frames
				// drive the wiggle instead.
				if (gameFrames > poolData[DATA_STRIDE * i + 5]) {
					wiggleFrames = gameFrames - poolData[DATA_STRIDE * i + 5];
					gameFrames = poolData[DATA_STRIDE * i + 5];
				}
				Vector2 pos = new Vector2(
					poolData[DATA_STRIDE * i] + poolData[DATA_STRIDE * i + 2] * gameFrames,
					poolData[DATA_STRIDE * i + 1] + poolData[DATA_STRIDE * i + 3] * gameFrames + 0.16f * gameFrames * gameFrames + poolData[DATA_STRIDE * i + 6] * gameFrames
				);
				float radians = Mathf.Atan2(poolData[DATA_STRIDE * i + 3] + WIGGLE_STR * gameFrames, poolData[DATA_STRIDE * i + 2]);
				// Darts flagged 0 missed the plane, so they never wiggle.
				if (poolData[DATA_STRIDE * i + 7] > 0f && wiggleFrames > 0f) {
					// Amplitude stays at 0.32 for the first 2 frames, then falls by 0.032 per
					// frame to 0 at frame 12, matching WIGGLE_FRAMES. For example, at 7 frames the
					// factor is 0.5, so it swings ±0.16 rad.
					float wiggle = Mathf.Cos(wiggleFrames * 7f/10f) * WIGGLE_STR * Utils.clamp(WIGGLE_START - WIGGLE_LOSS * wiggleFrames, 0f, 1f);
					// Rotating around the impact point pivots the dart at its tip instead of its
					// sprite origin.
					pos = Utils.RotateAroundPt(pos, DartManager.instance.GetDartImpactPos(pos, radians), wiggle);
					radians += wiggle;
				}
				var transform = new Transform2D(radians, pos);
				RenderingServer.CanvasItemSetTransform(spriteItems[i], transform);
				// Types 2 and up sparkle while in flight. type/2 − 1 maps gold, arcane, fire and
				// poison pairs to colors 0–3.
				if (type >= (GOLD_OFFSET/2) + 1 && gameFrames < poolData[DATA_STRIDE * i + 5]) {
					sparklePoolNode.CreateInstance(pos.X, pos.Y, frame, SparkleColors[type/2 - 1]);
				}
			}
		}
	}

	// called by pseudo soft reset
	public void ClearAll() {
		// Clears only the data records; sprites are not touched here.
		for (int type = 0; type < poolDataArray.Length; type ++) {
			// Destroy all
			poolDataArray[type].DeleteAll();
		}
	}

	public void updateTextures(Texture2D[] updatedTextureSet) {
		if (poolDataArray == null) {
			GD.PrintErr("Failed to update dart tex");
			return;
		}
		// Textures are matched by pool index, so the set needs one entry per kind in the same
		// order as itemTexture.
		for (int type = 0; type < poolDataArray.Length; type ++) {
			poolDrawArray[type].UpdateTexture(updatedTextureSet[type]);
		}
	}
}
