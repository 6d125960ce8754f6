/*
 * Runs three pachinko minigames selected by a one-based game index: 1 uses the M2 board, 2 the M4
 * board, and 3 a chain of M3 boards. onGameStart records the active index, zeroes the score and
 * seeds spawner ball counts from player attributes. BallHit is then called for each landed ball to
 * add points, show floating numbers, add optional secret currency and grant extra balls. Each
 * frame, _Process checks whether the active game has run out of balls and settled, and if so
 * passes the zero-based index and the score to the controller. onVacuumComplete grows the M2 board
 * by one row and one bucket.
 */
using Godot;
using System;
using BigInteger = System.Numerics.BigInteger;

public partial class MiniGameController : Node
{

    [Export] public PachinkoController controller;

    [Export] public PachinkoData M2data;
    [Export] public PachinkoSetup M2setup;
    [Export] public BallPoolNode M2ballPoolNode;
    [Export] public Texture2D M2litTexture;

    [Export] public Node2D[] m3ActiveElements;
    [Export] public Node2D[] m3PortalTopElements;

    [Export] public BallSpawner m2Spawner;
    [Export] public BallSpawner[] m3SpawnerList;
    [Export] public BallSpawner m4Spawner;
    [Export] public BallPoolNode[] m3BallPoolNodeList;
    [Export] public BallPoolNode m4BallPoolNode;

    [Export] public BallSpawner m4ExtraSpawner;
    [Export] public Node2D[] m4ExtraPortal;

    /// <summary>
    /// -1 means no minigame is active; otherwise it holds 1, 2 or 3 as passed to onGameStart, which
    /// selects both the per-frame end check and the display slot (index minus one).
    /// </summary>
    public int activeGameIndex = -1;
    /// <summary>
    /// Score of the running minigame; each hit's gain is floored before it is added, and the total
    /// is converted to BigInteger for display.
    /// </summary>
    public double currentPoints = 0;

    [Export] public SpriteNumberControlNode[] pointDisplayArray;
    [Export] public SpriteNumberControlNode[] multiDisplayArray;
    [Export] public SpriteNumberPoolNode[] numberPoolArray;
    [Export] public SpriteNumberPoolNode[] secretNumberPool;

    /// <summary>
    /// One lit flag per M2 bucket, with length rows - 1, so the starting 4-row board has 3 flags.
    /// </summary>
    public bool[] M2litList = new bool[3];

    public void Reset()
    {
        // Only clears the active index, which stops _Process from running end checks; board state
        // is left as it is until the next onGameStart.
        activeGameIndex = -1;
    }

    public void ResetM2()
    {
        // The starting board has 4 rows, which gives 3 buckets and matches the lit list below.
        M2data.rows = 4;
        M2data.maximumLeft = 3;
        M2data.maximumRight = 3;
        M2litList = new bool[3];
        ApplyM2Layout();
    }

    public void ResetM3()
    {
        // Starts at 1 so the first board stays visible; each later board appears only when a ball
        // lands on the board before it in BallHit.
        for (int i = 1; i < m3ActiveElements.Length; i++)
        {
            m3ActiveElements[i].Visible = false;
            m3PortalTopElements[i].Visible = false;
        }
    }

    public void ResetM4()
    {
    }

    public void onGameStart(int gameIndex)
    {
        activeGameIndex = gameIndex;
        currentPoints = 0;
        // Shows zero on the score and multiplier displays before any hits.
        UpdateCurrentPoints(gameIndex);
        if (gameIndex == 1)
        {
            ResetM2();
            m2Spawner.ballCount = (long)PlayerDataManager.GetAttribute(AttributeIndex.PACHI_FLAME_START_COUNT);
        }
        else if (gameIndex == 2)
        {
            ResetM4();
            m4Spawner.ballCount = (long)PlayerDataManager.GetAttribute(AttributeIndex.PACHI_FROZEN_START_COUNT);
            long extraCount = (long)PlayerDataManager.GetAttribute(AttributeIndex.PACHI_BLUE_DICE_EXTRA_PORTAL);
            // Any positive attribute both shows the extra portals and becomes the extra spawner's
            // count; at zero the extra spawner's count is left unchanged.
            bool enabled = extraCount > 0;
            for (int i = 0; i < m4ExtraPortal.Length; i++)
            {
                m4ExtraPortal[i].Visible = enabled;
            }
            if (enabled)
            {
                m4ExtraSpawner.ballCount = extraCount;
            }
        }
        else if (gameIndex == 3)
        {
            ResetM3();
            m3SpawnerList[0].ballCount = (long)PlayerDataManager.GetAttribute(AttributeIndex.PACHI_EMERALD_START_COUNT);
        }
    }

    public override void _Process(double delta)
    {
        if (activeGameIndex == 1)
        {
            // The game ends only when the spawner is empty, the pool reports done and the pool is
            // not paused, so a paused pool delays the end.
            if (m2Spawner.ballCount <= 0 && M2ballPoolNode.IsDone() && !M2ballPoolNode.paused)
            {
                controller.EndMiniGame(activeGameIndex - 1, currentPoints);
            }
        }
        else if (activeGameIndex == 2)
        {
            // Both the main spawner and the extra spawner must be empty, since the extra portal
            // may still feed balls.
            if (m4Spawner.ballCount <= 0 && m4ExtraSpawner.ballCount <= 0 && m4BallPoolNode.IsDone())
            {
                controller.EndMiniGame(activeGameIndex - 1, currentPoints);
            }
        }
        else if (activeGameIndex == 3)
        {
            bool allDone = true;
            // Every board's spawner must be empty and its pool done; the scan stops at the first
            // board that is still busy.
            for (int i = 0; i < m3SpawnerList.Length; i++)
            {
                if (m3SpawnerList[i].ballCount > 0 || !m3BallPoolNodeList[i].IsDone())
                {
                    allDone = false;
                    break;
                }
            }
            if (allDone)
            {
                controller.EndMiniGame(activeGameIndex - 1, currentPoints);
            }
        }
    }

    public void onVacuumComplete()
    {
        // Example: from the starting 4 rows this gives 5 rows, left and right limits of 4, and 4
        // unlit buckets.
        M2data.rows += 1;
        M2data.maximumLeft += 1;
        M2data.maximumRight += 1;
        int numBuckets = M2data.rows - 1;
        M2litList = new bool[numBuckets];
        for (int i = 0; i < numBuckets; i++)
        {
            M2litList[i] = false;
        }
        ApplyM2Layout();
    }

    private void ApplyM2Layout()
    {
        // Uses integer division. With 4 rows, width is min(82, 200) = 82 and height is min(24, 66)
        // = 24. At 9 rows, width becomes min(82, 75) = 75, and at 10 rows height becomes min(24,
        // 22) = 22.
        M2data.spacingWidth = Mathf.Min(328 / 4, 600 / (M2data.rows - 1));
        M2data.spacingHeight = Mathf.Min(120 / 5, 200 / (M2data.rows - 1));
        // Spacing is written first so that the pool's recalculation and the relayout both see the
        // new values.
        M2ballPoolNode.UpdateCalculationsOnDataChange();
        M2setup.Relayout();
    }

    private void UpdateCurrentPoints(int gameIndex)
    {
        // Uses display slot gameIndex - 1, and an "i" suffix is appended to the formatted score.
        pointDisplayArray[gameIndex - 1].UpdateValue(CurrencyManager.GetBigIntForDisplay(new BigInteger(currentPoints)) + "i", -1);
        multiDisplayArray[gameIndex - 1].UpdateValue(NumberFormat.ThreeDigits(PachiCalc.GetMultiFromPoints(currentPoints)), -1);
    }

    // Once the secret shop has been bought, spawn a floating "+" number on the board
    // and accrue an equal amount of secret currency. The base gain is the minigame's
    // point value scaled by the game index squared.
    private void MaybeAddSecretGain(int gameIndexStartOne, double pointGain, long frame, Vector2 position)
    {
        long level = PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoSecretShop);
        if (level <= 0)
        {
            return;
        }

        // Game 1 keeps the gain as it is, game 2 multiplies it by 4, and game 3 multiplies it by
        // 9.
        int multiplier = gameIndexStartOne * gameIndexStartOne;
        BigInteger secretGain = PachiCalc.GetSecretVal(pointGain * multiplier);

        // Pools are indexed by game index minus one, like the score displays.
        SpriteNumberPoolNode pool = secretNumberPool[gameIndexStartOne - 1];
        pool.CreateInstance(position + new Vector2(0, 0), frame, SpriteNumberManager.StringToIndexArray("+" + CurrencyManager.GetBigIntForDisplay(secretGain) + "i"));

        PlayerDataManager.AddSecretCurrency(2, secretGain);
    }

    /// <summary>
    /// Scores one ball landing in the given game. bucketIndex means something different per game: a
    /// one-based bucket for game 1, a value offset by 6 into the blue table for game 2, and the
    /// board index for game 3. Returns false only when a game 1 ball lands in a bucket that is
    /// already lit.
    /// </summary>
    internal bool BallHit(long frame, int gameIndex, int bucketIndex, Vector2 position)
    {
        bool success = true;
        int targetIndex = bucketIndex - 1;
        if (gameIndex == 1)
        {
            if (!M2litList[targetIndex])
            {
                M2litList[targetIndex] = true;
                M2setup.bucketSpriteList[targetIndex].Texture = M2litTexture;
                // The gain grows with board size: 4 rows gives 1 times the multiplier and 5 rows
                // gives 2 times. The result is floored, so a multiplier of 2.5 on 4 rows gives 2.
                double pointGain = Math.Floor((M2data.rows - 3) * PlayerDataManager.GetAttribute(AttributeIndex.PACHI_MINI_GAME_SCORE_MUL));
                currentPoints += pointGain;
                UpdateCurrentPoints(gameIndex);
                numberPoolArray[gameIndex - 1].CreateInstance(position + new Vector2(0, -20), frame, SpriteNumberManager.StringToIndexArray(CurrencyManager.GetBigIntForDisplay(new BigInteger(pointGain)) + "i"));
                MaybeAddSecretGain(gameIndex, pointGain, frame, position);

                // The attribute is floored, and each newly lit bucket adds that many balls to the
                // spawner.
                int bonusSpawn = Mathf.FloorToInt(PlayerDataManager.GetAttribute(AttributeIndex.PACHI_RED_DICE_GAIN));
                if (bonusSpawn > 0)
                {
                    m2Spawner.AdjustBallCount(bonusSpawn);
                }

                bool everythingDone = true;
                for (int i = 0; i < M2litList.Length; i++)
                {
                    if (!M2litList[i])
                    {
                        everythingDone = false;
                        break;
                    }
                }

                // Lighting the last bucket refunds one ball per bucket (3 on the starting board)
                // and flags the pool to vacuum.
                if (everythingDone)
                {
                    m2Spawner.AdjustBallCount(M2litList.Length);
                    M2ballPoolNode.queueVacuum = true;
                }
            }
            else
            {
                success = false;
            }
        }
        else if (gameIndex == 2)
        {
            // Buckets below 6 clamp to the first table entry and those past the table clamp to the
            // last; for example, bucket 3 reads entry 0 and bucket 7 reads entry 1.
            int blueIndex = bucketIndex - 6;
            if (blueIndex < 0)
            {
                blueIndex = 0;
            }
            else if (blueIndex >= PachiConst.miniGameBluePoints.Length)
            {
                blueIndex = PachiConst.miniGameBluePoints.Length - 1;
            }
            double pointGain = Math.Floor(PachiConst.miniGameBluePoints[blueIndex] * PlayerDataManager.GetAttribute(AttributeIndex.PACHI_MINI_GAME_SCORE_MUL));
            currentPoints += pointGain;
            UpdateCurrentPoints(gameIndex);
            numberPoolArray[gameIndex - 1].CreateInstance(position + new Vector2(0, -20), frame, SpriteNumberManager.StringToIndexArray(CurrencyManager.GetBigIntForDisplay(new BigInteger(pointGain)) + "i"));
            MaybeAddSecretGain(gameIndex, pointGain, frame, position);
        }
        else if (gameIndex == 3)
        {
            // The clamped value is used only for the points table lookup; the element lookup below
            // uses bucketIndex directly.
            int boardIndex = bucketIndex;
            if (boardIndex < 0)
            {
                boardIndex = 0;
            }
            else if (boardIndex >= PachiConst.miniGameGreenPoints.Length)
            {
                boardIndex = PachiConst.miniGameGreenPoints.Length - 1;
            }
            double pointGain = Math.Floor(PachiConst.miniGameGreenPoints[boardIndex] * PlayerDataManager.GetAttribute(AttributeIndex.PACHI_MINI_GAME_SCORE_MUL));
            // The floating number is placed horizontally at the board's element and vertically at
            // the hit.
            Vector2 numberPos = new Vector2(m3ActiveElements[bucketIndex].Position.X, position.Y);
            currentPoints += pointGain;
            UpdateCurrentPoints(gameIndex);
            numberPoolArray[gameIndex - 1].CreateInstance(numberPos + new Vector2(0, -20), frame, SpriteNumberManager.StringToIndexArray(CurrencyManager.GetBigIntForDisplay(new BigInteger(pointGain)) + "i"));
            MaybeAddSecretGain(gameIndex, pointGain, frame, numberPos);

            // Each scored ball sends one ball to the next board and reveals that board with its
            // portal top; the last board feeds nothing.
            int nextTableIndex = bucketIndex + 1;
            if (nextTableIndex < m3SpawnerList.Length)
            {
                m3SpawnerList[nextTableIndex].AdjustBallCount(1);
                if (!m3ActiveElements[nextTableIndex].Visible)
                {
                    m3ActiveElements[nextTableIndex].Visible = true;
                    m3PortalTopElements[nextTableIndex].Visible = true;
                }
            }
        }
        return success;
    }

    internal void AddBall(int gameIndex)
    {
        // Adds one ball to the M2 spawner whatever gameIndex is passed.
        m2Spawner.AdjustBallCount(1);
    }
}
