/*
 * Drives a countdown overlay for lethal mode, and frees itself at startup when that mode is off.
 * Begin or NewWorld restarts a five-second intro in _Process. The intro fades in the intro text,
 * fades out the warning label, then swaps to the real timer and slides and scales it into its
 * editor position. TimerUpdate shows the time left against TIME_LIMIT, indexed by unlocked world
 * count. When that reaches zero it starts the game-over sequence, in which a hand sweeps in, hides
 * the player, retracts, and returns to the menu. NewWorld also animates the shown limit rising
 * from the previous world's limit.
 */
using Godot;
using System;

public partial class LethalModeUi : Node2D
{
    const float GAIN_TIME_DURATION = 2.0f;
    /// <summary>
    /// Starting at the full duration keeps the count-up idle. NewWorld sets it to -0.75, so that
    /// branch runs for 2.75 s.
    /// </summary>
    float gainTimeTimer = GAIN_TIME_DURATION;

    [Export]
    Control initTextGroup;
    [Export]
    Label youMustProgressDisplay;
    [Export]
    SpriteNumberControlNode timerInit;
    [Export]
    SpriteNumberControlNode timerReal;

    /// <summary>
    /// Entry i is the limit for i unlocked worlds, and entry i-1 is where the NewWorld count-up
    /// starts.
    /// </summary>
    static int[] TIME_LIMIT = new int[] { 27000, 90000, 198000, 324000, 540000 };

    const float FADE_IN_DURATION = 0.5f;
    const float FADE_START = 2.0f;
    const float FADE_END_SWAP_TIME = 3.0f;
    const float TRAVEL_END = 5.0f;
    /// <summary>
    /// Starting at TRAVEL_END keeps the intro idle until Init resets it to 0.
    /// </summary>
    float animTimer = 5;

    Vector2 endLocation;
    float endScale;

    public override void _Ready()
    {
        if (!PlayerDataManager.IsLethalMode())
        {
            initTextGroup.Hide();
            timerReal.Hide();
            handPositioner.Hide();
            QueueFree();
            return;
        }

        // These are captured from the editor layout before anything moves or rescales timerReal.
        // They are the travel target and the base scale for the near-timeout growth.
        endLocation = timerReal.Position;
        endScale = timerReal.Scale.X;
        initTextGroup.Hide();
        timerReal.Hide();

        handSprite.Texture = handTex[0];
        handPositioner.Position = new Vector2(HAND_START, 0);
        handPositioner.Hide();
    }

    public void Init()
    {
        youMustProgressDisplay.Modulate = Utils.DEFAULT_COLOR;
        initTextGroup.Show();
        timerReal.Hide();
        // The intro group starts transparent for the fade-in. timerReal's alpha is reset because
        // the near-timeout branch lowers it.
        initTextGroup.Modulate = new Color(1, 1, 1, 0);
        timerReal.Modulate = Utils.DEFAULT_COLOR;
        animTimer = 0;
    }

    Vector2 GetStartLocation()
    {
        // Adds the group offset to turn timerInit's group-relative position into the group's
        // parent space.
        return initTextGroup.Position + timerInit.Position;
    }

    public override void _Process(double delta)
    {
        if (animTimer < TRAVEL_END)
        {
            animTimer += (float)delta;

            // Fades in over 0.5 s, so animTimer 0.25 gives alpha 0.5.
            float initFade = Utils.clamp(animTimer / FADE_IN_DURATION, 0, 1);

            Utils.Modulate(initTextGroup, initFade);

            // Fades out between 2 s and 3 s, so at 2.5 s the label sits at alpha 0.5.
            float youMustFadeOut = Utils.clamp((animTimer - FADE_START) / (FADE_END_SWAP_TIME - FADE_START), 0, 1);

            Utils.Modulate(youMustProgressDisplay, 1 - youMustFadeOut);

            if (!timerReal.Visible && animTimer > FADE_END_SWAP_TIME)
            {
                timerReal.Show();
                initTextGroup.Hide();
            }

            // Travel runs from 3 s to 5 s, so 4 s gives lerp 0.5. The scale moves from 1 toward
            // endScale.
            float lerp = Utils.clamp((animTimer - FADE_END_SWAP_TIME) / (TRAVEL_END - FADE_END_SWAP_TIME), 0, 1);
            timerReal.Position = Utils.smoothstep(GetStartLocation(), endLocation, lerp);
            float scaleLerp = Utils.smoothstep(1, endScale, lerp);
            timerReal.Scale = new Vector2(scaleLerp, scaleLerp);
        }

        if (gainTimeTimer < GAIN_TIME_DURATION)
        {
            gainTimeTimer += (float)delta;
            // Runs from the previous world's limit to the current one, with clampI keeping the
            // start index at 0 or above. For example, two unlocked worlds run from 90000 to
            // 198000.
            float interpolated = Utils.smoothstep(TIME_LIMIT[Utils.clampI(PlayerDataManager.GetUnlockedWorlds() - 1, 0, TIME_LIMIT.Length - 1)], TIME_LIMIT[PlayerDataManager.GetUnlockedWorlds()], gainTimeTimer / GAIN_TIME_DURATION);
            long interpolatedTime = (long)Mathf.Floor(interpolated);

            string timestring = Utils.FramesToTimeString(Math.Max(0, interpolatedTime - PlayerDataManager.GetTimer()));
            timerInit.UpdateValue(timestring);
            timerReal.UpdateValue(timestring);
        }

        if (gameOver)
        {
            gameOverTimer += (float)delta;

            // The hand sweeps in from -120 to 240 over 2 s, grabbing once x passes 0. It then
            // eases back over 5 s and finishes after 7 s.
            if (gameOverTimer < 2)
            {
                float t = gameOverTimer / 2;
                float pos = Utils.smoothstep(HAND_START, HAND_END, t);
                handPositioner.Position = new Vector2(pos, 0);
                if (!grabbed && pos >= 0)
                {
                    OnGrab();
                }
            }
            else if (gameOverTimer < 7)
            {
                float t = (gameOverTimer - 2) / 5;
                float pos = Utils.easeInCube(HAND_END, HAND_START, t);
                handPositioner.Position = new Vector2(pos, 0);
            }
            else
            {
                OnGameOverComplete();
            }
        }
    }

    public void TimerUpdate()
    {
        // OnGameOverStart sets gameOver, so the zero-time check below fires only once.
        if (gameOver)
        {
            return;
        }
        long timer = PlayerDataManager.GetTimer();
        long limit = TIME_LIMIT[PlayerDataManager.GetUnlockedWorlds()];
        long remaining = Math.Max(0, limit - timer);
        // While the count-up runs, _Process owns the timer text.
        if (gainTimeTimer >= GAIN_TIME_DURATION)
        {
            string timestring = Utils.FramesToTimeString(remaining);
            timerInit.UpdateValue(timestring);
            timerReal.UpdateValue(timestring);

            //Hide the end greyscaled timer and increase the real timer when we're about to timeout
            if (remaining <= 300)
            {
                // Over the last 300 frames, alpha falls from 1 to 0 and scale grows to endScale+1.
                // At 150 remaining, alpha is 0.5 and scale is endScale+0.5.
                float a = remaining / 300f;
                float endScaleCurr = 1 - a + endScale;
                timerReal.Scale = new Vector2(endScaleCurr, endScaleCurr);
                timerReal.Modulate = new Color(1, 1, 1, a);
            }

            if (remaining <= 0)
            {
                OnGameOverStart();
            }
        }
    }

    bool gameOver = false;
    bool grabbed = false;
    float gameOverTimer = 0;
    const float HAND_START = -120;
    const float HAND_END = 240;
    [Export]
    Node2D handPositioner;
    [Export]
    Sprite2D handSprite;
    [Export]
    Texture2D[] handTex;

    void OnGameOverStart()
    {
        PlayerDataManager.MarkLethalModeGameOver();
        gameOver = true;
        handPositioner.Show();
        ChangeSceneManager.GameOver();
        SettingsManager.CloseSettings();
        UiController.GameOverCloseShop();
    }

    void OnGrab()
    {
        grabbed = true;
        // Index 0 is the open hand set in _Ready, and index 1 is the grabbing hand.
        handSprite.Texture = handTex[1];
        PlayerVis.SetPlayerVisibility(false);
    }

    void OnGameOverComplete()
    {
        // QueueFree defers deletion, so ReturnToMenu still runs.
        QueueFree();
        MainMenuManager.ReturnToMenu();
    }

    internal void Begin()
    {
        Init();
    }

    internal void NewWorld()
    {
        Init();
        gainTimeTimer = -0.75f;
    }

    internal void FadeOut()
    {
        // Only hides the nodes, and leaves every timer running.
        initTextGroup.Hide();
        timerReal.Hide();
    }
}
