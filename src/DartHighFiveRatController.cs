/*
 * Plays a one-time rat high-five cutscene once the darts gatling goober upgrade is owned, then
 * frees itself. On ready it registers for level-ups and checks the current levels; if the upgrade
 * is already owned it frees itself at once without playing. Otherwise, after a level-up sets
 * readyToGo, _Process waits for the shop to close, then hides the goober, the player and the
 * pointer and plays the animation, with sounds cued at fixed frames. When the animation finishes,
 * everything hidden is shown again and both the sprite and this node are freed.
 */
using Godot;

public partial class DartHighFiveRatController : Node, LevelUpListener
{
	[Export] private AnimatedSprite2D ratHighFiveAnim;
	[Export] private GatlingGoober gatlingGoober;
	[Export] private Node2D gatlingGooberTutorialPointer;

	private bool readyToGo;
	private bool done;
	private int prevFrame;

	/// <summary>
	/// Footstep sound frames, checked in order each tick.
	/// </summary>
	private static int[] FRAME_ARRAY_STEP = new int[] {29, 37, 45, 54};
	private const int FRAME_DROP = 16;
	private const int FRAME_HIGH_FIVE = 67;
	private const int FRAME_BACKFLIP = 84;
	private const int FRAME_PICKUP = 107;

	public override void _Ready() {
		ratHighFiveAnim.Hide();
		ratHighFiveAnim.AnimationFinished += AnimationComplete;
		PlayerDataManager.AddListener(this);
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
		if (readyToGo) {
			StartRemove();
			done = true;
		}
	}

	public override void _ExitTree() {
		PlayerDataManager.RemoveListener(this);
	}

	private void AnimationComplete() {
		gatlingGoober.Show();
		gatlingGoober.pause = false;
		gatlingGoober.anim.Frame = 0;
		PlayerVis.SetPlayerVisibility(true);
		if (gatlingGooberTutorialPointer != null && GodotObject.IsInstanceValid(gatlingGooberTutorialPointer)) {
			gatlingGooberTutorialPointer.Show();
		}
		StartRemove();
	}

	public override void _Process(double delta) {
		// Deferred while the shop is open; setting done makes this block run only once.
		if (readyToGo && !done && !UiController.ShopOpen()) {
			done = true;
			gatlingGoober.Hide();
			gatlingGoober.pause = true;
			PlayerVis.SetPlayerVisibility(false);
			if (gatlingGooberTutorialPointer != null && GodotObject.IsInstanceValid(gatlingGooberTutorialPointer)) {
				gatlingGooberTutorialPointer.Hide();
			}
			ratHighFiveAnim.Show();
			ratHighFiveAnim.Play();
		}

		if (ratHighFiveAnim.Visible) {
			int frame = ratHighFiveAnim.Frame;
			if (frame > prevFrame) {
				int check = FRAME_DROP;
				// Each cue fires once, when the frame first reaches or passes its threshold, so a
				// skipped frame still plays its sound: prevFrame 28 to frame 30 plays the footstep
				// at 29.
				if (frame >= check && prevFrame < check) {
					AudioManager.PlayAudio(Sfx.RAT_TURRET_DROP);
				}
				for (int i = 0; i < FRAME_ARRAY_STEP.Length; i++) {
					check = FRAME_ARRAY_STEP[i];
					if (frame >= check && prevFrame < check) {
						AudioManager.PlayAudio(Sfx.RAT_FOOTSTEP);
					}
				}
				check = FRAME_HIGH_FIVE;
				if (frame >= check && prevFrame < check) {
					AudioManager.PlayAudio(Sfx.RAT_HIGHFIVE);
				}
				check = FRAME_BACKFLIP;
				if (frame >= check && prevFrame < check) {
					AudioManager.PlayAudio(Sfx.RAT_FLIP);
				}
				check = FRAME_PICKUP;
				if (frame >= check && prevFrame < check) {
					AudioManager.PlayAudio(Sfx.RAT_TURRET_PICKUP);
				}
				prevFrame = frame;
			}
		}
	}

	private void StartRemove() {
		PlayerDataManager.RemoveListener(this);
		// Unhooked before freeing so the finished signal cannot call AnimationComplete again.
		ratHighFiveAnim.AnimationFinished -= AnimationComplete;
		ratHighFiveAnim.Hide();
		ratHighFiveAnim.QueueFree();
		QueueFree();
	}

	public void OnLevelUp(long[] upgradeLevels) {
		if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsGattlingGoober) > 0) {
			readyToGo = true;
		}
	}
}
