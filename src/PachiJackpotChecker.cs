/*
 * Switches the board, ball spawner and controller to golden mode once jackpot 2 is held, listening
 * for jackpots from _Ready until the node exits.
 */
using Godot;

public partial class PachiJackpotChecker : Node, JackpotListener
{
	private const int JACKPOT_PACHI_TICKET = 2;


	[Export]
	private PachinkoSetup mainBoardSetup;
	[Export]
	private BallSpawnerMain ballSpawnerMain;
	[Export]
	private PachinkoController pachinkoController;

	private bool isGolden = false;

	public override void _Ready()
	{
		PlayerDataManager.AddJackpotListener(this);

		// Applies golden mode at load when the jackpot was already earned before this node
		// existed.
		if (PlayerDataManager.HasGotJackpot(JACKPOT_PACHI_TICKET))
		{
			OnJackpot(JACKPOT_PACHI_TICKET);
		}
	}

	public override void _ExitTree()
	{
		PlayerDataManager.RemoveJackpotListener(this);
	}

	public void OnJackpot(int jackpot)
	{
		// The isGolden guard makes repeat calls do nothing, and the stored jackpot state is
		// checked rather than the argument.
		if (!isGolden && PlayerDataManager.HasGotJackpot(JACKPOT_PACHI_TICKET))
		{
			isGolden = true;
			mainBoardSetup.isGolden = true;
			mainBoardSetup.Relayout();
			ballSpawnerMain.isGolden = true;
			pachinkoController.goldenBucketAdd = 1;
		}
	}
}
