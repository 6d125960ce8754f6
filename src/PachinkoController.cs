/*
 * Routes every ball hit and switches between the main board and the minigame boards. Hits with a
 * positive game index go to the minigame controller; main-board hits become a bucket index that
 * drives the sound, score, currency payout, floating number and card and dice slot checks. A dice
 * win pauses the main pool, moves the boards and starts a minigame whose ball pool resumes after a
 * countdown. Ending a minigame pauses every minigame pool and schedules the main pool to resume.
 * The unpauseTime, boards and ballPoolNodeList arrays share one index, with 0 as the main game.
 */
using Godot;

public partial class PachinkoController : Node
{
	[Export] private CardController cardController;
	[Export] private DiceController diceController;
	[Export] private MiniGameController miniGameController;
	[Export] private BallPoolNode[] ballPoolNodeList;
	[Export] private Board[] boards;
	[Export] private SpriteNumberPoolNode mainNumberPoolNode;
	[Export] private LeftPanelManager leftPanelManager;
	[Export] private PachinkoData mainBoardData;

	/// <summary>
	/// Seconds left before each pool resumes; -1 or any value at or below zero means no resume is
	/// pending.
	/// </summary>
	private float[] unpauseTime = [];

	public int goldenBucketAdd;

	public override void _Ready()
	{
		unpauseTime = new float[boards.Length];
		for (var i = 0; i < unpauseTime.Length; i++)
		{
			unpauseTime[i] = -1;
		}

		// Only the main pool at index 0 stays running at start.
		for (var i = 1; i < ballPoolNodeList.Length; i++)
		{
			ballPoolNodeList[i].Pause();
		}
	}

	public void BallHit(long frame, int gameIndex, int bucketIndex, int bucketOffset, int type, float pinGain, Vector2 position)
	{
		// Handle hit from minigames here
		if (gameIndex > 0)
		{
			if (miniGameController.BallHit(frame, gameIndex, bucketIndex, position))
			{
				PlayAudioForMiniGame(Mathf.Abs(bucketIndex));
			}

			return;
		}

		// Folds the signed offset into a distance from the centre, e.g. -3 or 3 gives 1; with an
		// odd row count -3 gives 2 instead.
		var bucketIndexPositive = Mathf.FloorToInt(Mathf.Abs(bucketOffset) / 2.0f);

		if (mainBoardData.rows % 2 == 1 && bucketOffset < 0) bucketIndexPositive++;

		bucketIndexPositive += goldenBucketAdd;

		PlayAudioForBucketHit(bucketIndexPositive);

		var money = PachiCalc.GetScore(type, pinGain, bucketIndexPositive);

		PlayerDataManager.AddCurrency(2, money);

		mainNumberPoolNode.CreateInstance(position + new Vector2(GD.Randf() * 6 - 3, -20), frame,
			SpriteNumberManager.StringToIndexArray(CurrencyManager.GetBigIntForDisplay(money) + "i"));

		cardController.CheckSlot(bucketIndex);
		diceController.CheckSlot(bucketIndex);
	}

	private void PlayAudioForMiniGame(int bucketIndexPositive)
	{
		if (WorldController.CURRENT_WORLD == 2)
			AudioManager.PlayAudioWithInfo(Sfx.PACHI_WIN_BUCKET, bucketIndexPositive);
	}

	private void PlayAudioForBucketHit(int bucketIndexPositive)
	{
		if (WorldController.CURRENT_WORLD == 2)
			AudioManager.PlayAudio(Sfx.PACHI_BUCKET_NEW, 1f, 0.8f + bucketIndexPositive * 0.2f);
	}

	public override void _Process(double delta)
	{
		for (var i = 0; i < unpauseTime.Length; i++)
		{
			// A countdown fires once: after it passes zero the entry is skipped until it is set
			// again.
			if (!(unpauseTime[i] > 0)) continue;
			unpauseTime[i] -= (float)delta;
			if (unpauseTime[i] <= 0)
			{
				ballPoolNodeList[i].Resume();
			}
		}
	}

	public void PauseGame()
	{
		ballPoolNodeList[0].Pause();
	}

	public bool isMainGameActive()
	{
		return !ballPoolNodeList[0].paused;
	}

	public bool isMainGameActiveOrAlmost()
	{
		return !ballPoolNodeList[0].paused || unpauseTime[0] > 0;
	}

	public void DiceResults(bool win, int diceType)
	{
		if (!win) return;

		PauseGame();

		boards[0].Move(false);

		// Dice type 0 selects board and pool 1, since index 0 is the main game.
		boards[diceType + 1].Move(true);

		unpauseTime[diceType + 1] = 1.9f;

		miniGameController.onGameStart(diceType + 1);
	}

	public void VacuumComplete()
	{
		miniGameController.onVacuumComplete();
		// Resumes minigame pool 1 about 0.1 seconds later through _Process.
		unpauseTime[1] = 0.1f;
	}

	internal void EndMiniGame(int normalizedGameIndex, double currentPoints)
	{
		leftPanelManager.CheckUpdateMiniGamePts(normalizedGameIndex, currentPoints);
		for (var i = 1; i < ballPoolNodeList.Length; i++)
		{
			ballPoolNodeList[i].Pause();
			boards[i].Move(false, 2);
		}

		miniGameController.Reset();
		boards[0].Move(true, 2);
		// The main pool resumes 3.9 seconds later, after the boards have moved.
		unpauseTime[0] = 3.9f;
	}

	internal void AddBall(int gameIndex)
	{
		miniGameController.AddBall(gameIndex);
	}
}
