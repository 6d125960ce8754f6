/*
 * Registers as a jackpot listener on ready and unregisters on exit, and on ready replays the check
 * in case the scratch-ticket jackpot was already earned. Turning golden swaps the accountant
 * sprite to gold frames while keeping its current animation and frame, then tells the UI manager.
 */
using Godot;

/** 
 * This node processes any ticket which may have a jackpot and displays
 * a special scratch off animation on it.
**/
public partial class ScratchJackpotChecker: Node, JackpotListener {
	[Export] private AnimatedSprite2D frogAccountant;
	[Export] private SpriteFrames frogAccountantGoldAnim;
	[Export] private AccountantUiManager accountantUiManager;
	private bool isGolden = false;

	internal const int JACKPOT_SCRATCH_TICKET = 1;

	public override void _Ready() {
		PlayerDataManager.AddJackpotListener(this);
		if (PlayerDataManager.HasGotJackpot(JACKPOT_SCRATCH_TICKET)) {
			OnJackpot(JACKPOT_SCRATCH_TICKET);
		}
	}

	public override void _ExitTree() {
		PlayerDataManager.RemoveJackpotListener(this);
	}

	public void OnJackpot(int jackpot) {
		// isGolden makes repeat calls do nothing, and the check runs whichever jackpot id arrives
		// but only the scratch-ticket jackpot counts.
		if (!this.isGolden && PlayerDataManager.HasGotJackpot(JACKPOT_SCRATCH_TICKET)) {
			isGolden = true;
			string currentAnimation = frogAccountant.Animation;
			int currentFrame = frogAccountant.Frame;
			frogAccountant.SpriteFrames = frogAccountantGoldAnim;
			frogAccountant.Play(currentAnimation, 1, false);
			// The frame is reapplied after Play so the gold animation continues from the same
			// point.
			frogAccountant.Frame = currentFrame;
			accountantUiManager.OnJackpot();
		}
	}
}
