/*
 * Switches the gatling goober, the wizard and the magic manager to their jackpot mode once the
 * dart-ticket jackpot is recorded, either at startup or on a later listener call.
 */
using Godot;

public partial class DartJackpotChecker : Node, JackpotListener
{
	internal const int JACKPOT_DART_TICKET = 0;

	[Export] private GatlingGoober gatlingGoober;
	[Export] private GooberWizard gooberWizard;
	[Export] private MagicManager magicManager;

	private bool isGolden;

	public override void _Ready() {
		PlayerDataManager.AddJackpotListener(this);
		if (PlayerDataManager.HasGotJackpot(JACKPOT_DART_TICKET)) {
			OnJackpot(JACKPOT_DART_TICKET);
		}
	}

	public override void _ExitTree() {
		PlayerDataManager.RemoveJackpotListener(this);
	}

	public void OnJackpot(int jackpot) {
		// The jackpot argument is ignored in favour of the stored state; isGolden applies the
		// change at most once.
		if (!isGolden && PlayerDataManager.HasGotJackpot(JACKPOT_DART_TICKET)) {
			isGolden = true;
			gatlingGoober.OnJackpot();
			gatlingGoober.OnFireRateChanged();
			gooberWizard.OnJackpot();
			magicManager.OnJackpot();
		}
	}
}
