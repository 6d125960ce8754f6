/*
 * Moves between worlds with a horizontal slide. StartExit pauses the timer and hides the player,
 * darts and world UI. CompleteExit then places the next world one screen to the right and restarts
 * the slide clock, which _Process advances each frame. When the slide finishes, Done either ends
 * the game for world 5 or re-enables the UI and switches to the new world. The static methods
 * reach the node through a shared instance.
 */
using Godot;

public partial class ChangeSceneManager : Node
{
    /// <summary>
    /// Set in _Ready, so the static methods work only after this node is ready; a later instance
    /// would replace it.
    /// </summary>
    private static ChangeSceneManager instance;
    [Export] private PlayerDarts playerDarts;
    [Export] private AnimatedSprite2D player;
    [Export] private Control worldUi;
    [Export] private Node2D pivot;
    [Export] private Node2D[] worldArray;
    [Export] private Sprite2D roomTransitionSegment;
    [Export] private Texture2D[] bgTexArray;
    [Export] private GameTimer gameTimer;
    [Export] private PackedScene endGameScene;
    
    private int upcomingWorldIndex = 0;
    private const float MOVE_DURATION = 6.0f;
    /// <summary>
    /// Starting at MOVE_DURATION keeps _Process idle until CompleteExit resets the clock.
    /// </summary>
    private float moveTimer = MOVE_DURATION;
    
    /// <summary>
    /// Ensures the end-game scene is attached only once, even if world 5 is entered again.
    /// </summary>
    private bool endGameInst = false;

    public override void _Ready()
    {
        instance = this;
    }

    private void GameOverInternal()
    {
        worldUi.Visible = false;
        foreach (Node2D world in worldArray)
        {
            (world as WorldManager)?.OnWorldTransitonStatus(false);
        }
    }

    private void StartExitInternal()
    {
        gameTimer.Pause();
        playerDarts.setActiveStatus(false);
        playerDarts.Visible = false;
        player.Visible = false;
        worldUi.Visible = false;
        foreach (Node2D world in worldArray)
        {
            (world as WorldManager)?.OnWorldTransitonStatus(false);
        }
    }
    
    private void CompleteExitInternal(int newWorldIndex)
    {
        upcomingWorldIndex = newWorldIndex;
        if (upcomingWorldIndex == 5 && !endGameInst)
        {
            Node2D endGame = endGameScene.Instantiate<Node2D>();
            worldArray[upcomingWorldIndex].AddChild(endGame);
            endGameInst = true;
        }
        worldArray[upcomingWorldIndex].Visible = true;
        // One screen width to the right, so moving the pivot left by 1920 brings this world into
        // view.
        worldArray[upcomingWorldIndex].Position = new Vector2(1920, 0);
        if (upcomingWorldIndex > 0)
        {
            // The segment shows the previous background and the shader gets the new one; world 0
            // has no previous background, so the segment keeps its current texture.
            roomTransitionSegment.Texture = bgTexArray[upcomingWorldIndex - 1];
        }
        (roomTransitionSegment.Material as ShaderMaterial).SetShaderParameter("tex", bgTexArray[upcomingWorldIndex]);
        // A negative start keeps the weight below zero for the first 0.72 s, so the whole slide
        // takes about 6.72 s.
        moveTimer = -0.72f;
        if (upcomingWorldIndex != 5)
        {
            player.Visible = true;
            player.Position += new Vector2(1920, 0);
            player.Play("default");
        }

    }
    
    public override void _Process(double delta)
    {
        if (moveTimer < MOVE_DURATION)
        {
            moveTimer += (float)delta;
            float weight = moveTimer / MOVE_DURATION;
            
            // Past 1, positions snap to their final values and the 1920 offsets are removed;
            // moveTimer is now above MOVE_DURATION, so Done runs once.
            if (weight > 1.0f)
            {
                worldArray[upcomingWorldIndex - 1].Hide();
                worldArray[upcomingWorldIndex].Position = new Vector2(0, 0);
                pivot.Position = new Vector2(960f, 540f);
                player.Position -= new Vector2(1920, 0);
                Done();
            }
            else
            {
                // For example, moveTimer 3.0 gives weight 0.5.
                pivot.Position = new Vector2(960f - Utils.smoothstep(0, 1920.0f, weight), 540f);
            }
        }
    }
    
    private void Done()
    {
        // This return skips restoring the UI and world status, so they stay off at the end.
        if (upcomingWorldIndex == 5)
        {
            AudioManager.QueueMusic(MusicIndex.MUSIC_ENDGAME);
            AchievementManager.UnlockAchievement(Achievement.UNLOCK_THE_SIXTH_ROOM);
            if (PlayerDataManager.GetNewGamePlus() > 0)
            {
                AchievementManager.UnlockAchievement(Achievement.COMPLETE_NG_PLUS);
            }
            WorldController.CURRENT_WORLD = -1;
            PlayerDataManager.CompleteGame();
            return;
        }
        worldUi.Visible = true;
        foreach (Node2D world in worldArray)
        {
            (world as WorldManager)?.OnWorldTransitonStatus(true);
        }
        PlayerDataManager.UnlockWorld(upcomingWorldIndex);
        WorldController.ChangeWorld(upcomingWorldIndex);
        // The music index is the world index plus one.
        AudioManager.QueueMusic((MusicIndex)(upcomingWorldIndex + 1));
        // Unlocks are cumulative, so entering world 3 also grants those of worlds 1 and 2.
        if (upcomingWorldIndex >= 1) AchievementManager.UnlockAchievement(Achievement.UNLOCK_SCRATCH);
        if (upcomingWorldIndex >= 2) AchievementManager.UnlockAchievement(Achievement.UNLOCK_PACHI);
        if (upcomingWorldIndex >= 3) AchievementManager.UnlockAchievement(Achievement.UNLOCK_SUSHI);
        if (upcomingWorldIndex >= 4) AchievementManager.UnlockAchievement(Achievement.UNLOCK_GACHA);
        gameTimer.NewWorld();
    }

    public static void StartExit()
    {
        instance.StartExitInternal();
    }

    public static void CompleteExit(int newWorldIndex)
    {
        instance.CompleteExitInternal(newWorldIndex);
    }

    public static void GameOver()
    {
        instance.GameOverInternal();
    }
}
