/*
 * Launches extra balls that arc onto the board: when idle, each update may start a slam, and once
 * it ends, balls fly along precomputed arcs and are handed to the main board's ball pool on
 * landing. OnRelayout builds the arcs, OnUpdate runs the slam and aftershock countdowns and
 * retires landed balls, and OnDraw places the flying sprites and animates the piled sprites. Begin
 * must run before updates so the arcs exist.
 */
using System.Collections.Generic;
using Godot;

public partial class BubbaBallManager : Node, LoopListener {
	[Export] private PachinkoController controller;

	public const int TARGET_OPTIONS = 3;

	private const float halfPinSize = 9f;

	[Export] private PachinkoData mainBoardData;
	[Export] private BallPoolNode mainBoardPool;

	[Export] private Node2D spriteHolderAndStart;
	[Export] private Node2D ballContainer;

	[Export] private AnimatedSprite2D bubbaAnim;

	[Export] private Sprite2D[] piledBalls;
	/// <summary>
	/// Resting Y of each piled sprite, cached in _Ready as the base for the aftershock bounce.
	/// </summary>
	private float[] piledBallsY;
	
	private List<BubbaBall> activeBalls = new List<BubbaBall>();

	/// <summary>
	/// One coefficient set per target option, filled by OnRelayout and evaluated in OnDraw as a*t*t
	/// + b*t + c.
	/// </summary>
	private float[][] targetSolutions = new float[TARGET_OPTIONS][];
	
	const int SLAM_FRAMES = 28;
	const int AFTERSHOCK_FRAMES = 64;
	/// <summary>
	/// Counters run down once per update and rest at -1; a phase is active while its counter is at
	/// least 0.
	/// </summary>
	private int currentSlamFrames = 0;
	private int currentAftershockFrames = 0;
	private long aftershockStartFrame = 0;

	public override void _Ready() {
		piledBallsY = new float[piledBalls.Length];
		for (int i = 0; i < piledBalls.Length; i++) {
			piledBallsY[i] = piledBalls[i].Position.Y;
		}
	}

	public void Begin() {
		// Arcs are computed before registering, so OnDraw never reads an unfilled targetSolutions
		// entry.
		OnRelayout();
		UpdateCoordinatorNode.instance.AddListener(this);
		
		bubbaAnim.AnimationFinished += ReturnToIdle;
	}

	public override void _ExitTree() {
		UpdateCoordinatorNode.instance.RemoveListener(this);
	}

	public void ReturnToIdle() {
		bubbaAnim.Play("default");
	}

	public void OnRelayout() {
		for (int i = 0; i < TARGET_OPTIONS; i++) {
			// Calc slam target position
			int firstIndex = -(mainBoardData.rows - 1);
			int index = firstIndex + i;
			int rowsUsed = mainBoardData.rows - Mathf.Abs(index);
			// With rows = 5, i = 0, 1, 2 gives index -4, -3, -2 and rowsUsed 1, 2, 3. Subtracting
			// the holder's global Y puts the height in the holder's local space, where the ball
			// sprites live.
			float targetY = -halfPinSize - (rowsUsed - 1) * mainBoardData.spacingHeight - mainBoardData.firstRowSpacing + ballContainer.GlobalPosition.Y - spriteHolderAndStart.GlobalPosition.Y;

			// Three t/height pairs: height 0 at the start, 128 above the target at the midpoint,
			// and the target at t = 1.
			float[] target = new float[] { 0, 0, 0.5f, targetY - 128f, 1, targetY };

			targetSolutions[i] = BallPoolNode.lagrangeSolver(target);
		}
	}

	public void OnUpdate(long frame, float[] input) {
		// Update balls
		for (int i = activeBalls.Count - 1; i >= 0; i--) {
			if (frame > activeBalls[i].endFrame) {
				// The landed ball is recreated in the main pool with its type and offset, and its
				// flying sprite is freed.
				mainBoardPool.CreateBall(activeBalls[i].type, frame, activeBalls[i].targetOffset, true);
				activeBalls[i].sprite.QueueFree();
				activeBalls.RemoveAt(i);
			}
		}
		
		// Slam sets 28, so balls spawn on the 29th update, then a 65-update aftershock runs; only
		// after that can a new slam roll.
		if (currentSlamFrames >= 0) {
			currentSlamFrames--;
			if (currentSlamFrames < 0) {
				CreateBalls(frame);
				currentAftershockFrames = AFTERSHOCK_FRAMES;
				aftershockStartFrame = frame;
			}
		} else if (currentAftershockFrames >= 0) {
			currentAftershockFrames--;
		} else {
			// Rolled every idle update, so the attribute acts as a per-frame probability.
			if (controller.isMainGameActive() && GD.Randf() < PlayerDataManager.GetAttribute(AttributeIndex.PACHI_BUBBA_LAUNCH_CHANCE)) {
				Slam(frame);
			}
		}
	}

	public void Slam(long frame) {
		bubbaAnim.Play("jump");
		
		currentSlamFrames = SLAM_FRAMES;
	}

	public void CreateBalls(long frame) {
		int ballsToCreate = 1;

		// With the upgrade, 2 balls come out with chance 0.3 and 3 with 0.3 * 0.3 = 0.09.
		if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoBubbaTriple) > 0 && GD.Randf() < 0.3f) {
			ballsToCreate++;
			if (GD.Randf() < 0.3f) {
				ballsToCreate++;
			}
		}
		
		for (int i = 0; i < ballsToCreate; i++) {
			// Balls start one frame apart and land 45, 55 and 65 frames after the spawn frame.
			int ballDelayFrames = 45 + i * 10;
			int firstIndex = -(mainBoardData.rows - 1);
			int randomTargetIndex = Utils.RandomInt(TARGET_OPTIONS);
			int index = firstIndex + randomTargetIndex;

			// With rows = 3, firstIndex is -2 and index can be -2, -1 or 0; 0 becomes -1 with
			// randomTargetIndex 1, keeping arc and landing offset in step.
			if (index > -1) {
				// In this case, the bubba balls should be raining directly on top of the other character (which is on the second highest peg row)
				// So force aiming up one
				index = -1;
				randomTargetIndex = index - firstIndex;
			}

			int randomType = 0;
			if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoBubbaUpgrade) > 0) {
				randomType = Utils.RandomInt((int)PlayerDataManager.GetAttribute(AttributeIndex.PACHI_BALLS_UNLOCKED));
			}

			// Start offsets are 0, -8 and 7 for balls 0, 1 and 2.
			float startX = i * -8;

			if (i == 2) {
				startX = 7;
			}

			// piledBalls needs at least as many entries as balls created, up to 3.
			activeBalls.Add(new BubbaBall(spriteHolderAndStart, mainBoardPool, randomType, startX, randomTargetIndex, index, frame + i, frame + ballDelayFrames));
            // Start all the landing ball sprites invisible
            piledBalls[i].SelfModulate = new Color(1, 1, 1, 0);
		}
	}

	public void OnDraw(long frame, float part) {
		// Aftershock visuals
		if (currentAftershockFrames >= 0) {
			for (int i = 0; i < piledBalls.Length; i++) {
				// Only apply it to the ones that haven't faded in yet
				if (piledBalls[i].SelfModulate.A < 1) {
                    // Each piled sprite leads the previous one by 5 frames; for i = 0, t reaches
                    // 0.5 after 27 frames and 1 after 54, inside the aftershock.
                    float t = ((frame + part - aftershockStartFrame + 5 * i) / 54f);
					if (t > 1f) {
						t = 1f;
					}
                    piledBalls[i].Position = new Vector2(piledBalls[i].Position.X, Utils.smoothbounce(piledBallsY[i], piledBallsY[i] - 64f, t));
					// Alpha rises from 0 at t = 0.5 to 1 at t = 1; at 1 the sprite is skipped in
					// later draws.
					if (t > 0.5) {
                        piledBalls[i].SelfModulate = new Color(1, 1, 1, (t - 0.5f) * 2);
                    }
				}
			}
		}
		
		// For each active ball, do this
		for (int i = 0; i < activeBalls.Count; i++) {
            // Calc where the ball should be
            float t = Utils.clamp((frame - activeBalls[i].startFrame + part) / (activeBalls[i].endFrame - activeBalls[i].startFrame), 0f, 1f);
			float[] target = targetSolutions[activeBalls[i].targetIndex];

			float startPosition = activeBalls[i].startX;
            // The container's X plus targetOffset half-spacings, in the holder's local space;
            // targetOffset is at most -1, so balls land left of the container.
            float endPosition = ballContainer.GlobalPosition.X + activeBalls[i].targetOffset * mainBoardData.spacingWidth / 2 - spriteHolderAndStart.GlobalPosition.X;
            // Subtracting half the texture height puts the centred sprite's lower edge on the arc.
            activeBalls[i].sprite.Position = new Vector2(
				startPosition + t * (endPosition - startPosition),
				-(activeBalls[i].sprite.Texture.GetHeight() / 2) + (target[0] * (t * t) + target[1] * t + target[2])
			);
        }
	}

	/// <summary>
	/// Bookkeeping for one flying ball; the manager frees its sprite when it lands.
	/// </summary>
	private class BubbaBall {
		public Sprite2D sprite;
		public int type;
		public float startX;
		public int targetIndex;
		public int targetOffset;
		public long startFrame;
		public long endFrame;
		
		public BubbaBall(Node spriteParent, BallPoolNode ballPoolNode, int type, float startX, int targetIndex, int targetOffset, long startFrame, long endFrame) {
			this.type = type;
			this.startX = startX;
			this.targetIndex = targetIndex;
			this.targetOffset = targetOffset;
			this.startFrame = startFrame;
			this.endFrame = endFrame;

			sprite = new Sprite2D();
			// type indexes the pool's ballTexture array.
			sprite.Texture = ballPoolNode.ballTexture[type];
			spriteParent.AddChild(sprite);
		}
	}
}
