/*
 * Runs a limited dart round of nine throws and nine hits. activate resets the counters, rebuilds
 * the throw icons and clears darts. TryStartThrow spends a throw, and RegisterHit adds score until
 * the ninth hit ends the round. At that point the score becomes a multiplier, is compared with the
 * stored best and shown on the end screen, and gold queued during the round is spawned. Pressing
 * complete starts a cooldown that OnUpdate counts down each tick before re-enabling the activation
 * button.
 */
using Godot;
using System.Collections.Generic;

public partial class TrialModeManager : Node, LoopListener
{
    [Export] public BaseButton activationButton;
    [Export] public Control[] buttonUi;
    [Export] public SpriteNumberControlNode buttonUiMuliLabel;
    [Export] public Control[] buttonTimerUi;
    [Export] public Label buttonTimerLabel;

    [Export] public CanvasItem trialModeUi;
    [Export] public CanvasItem endUi;
    [Export] public BaseButton completeButton;

    [Export] public HBoxContainer throwsLeftContainer;
    [Export] public Texture2D[] throwsLeftReadyTextures;
    [Export] public Texture2D[] throwsLeftEmptyTextures;

    [Export] public Label currentScoreDisplay;
    [Export] public Label currentBestDisplay;

    [Export] public Label endScreenFinalScore;
    [Export] public MaxLengthLabel endScreenText;
    [Export] public SpriteNumberControlNode endMultiDisplay;

    [Export] public StuckDartPoolNode stuckDartPoolNode;
    [Export] public DartPoolNode dartPoolNode;
    [Export] public GoldFallingPoolNode goldFallingPoolNode;

    /// <summary>
    /// Only decremented while activationButton is disabled; complete sets it to COOLDOWN_DURATION.
    /// </summary>
    int cooldownLeft;
    /// <summary>
    /// Cooldown is counted in game ticks, so this is five minutes of game time: FRAMES_PER_SECOND ticks per
    /// second times 300 seconds.
    /// </summary>
    const int COOLDOWN_DURATION = UpdateCoordinatorNode.FRAMES_PER_SECOND * 5 * 60;

    const int THROWS_GIVEN = 9;

    /// <summary>
    /// throwsLeft is spent when a throw starts and hitsLeft when a hit registers, so the round ends
    /// on the ninth hit rather than the ninth throw.
    /// </summary>
    int throwsLeft;
    int hitsLeft;

    long currentScore;

    /// <summary>
    /// Latest tick from OnUpdate, kept so activate and the end-of-round gold spawning can pass a
    /// frame to the pools outside the update loop.
    /// </summary>
    long lastFrame;
    /// <summary>
    /// Index into both the ready and empty texture arrays; set by UpdateTextureIndex.
    /// </summary>
    int flightTexIndex;

    public void setButtonVis(bool vis) {
        foreach (var ui in buttonUi)
        {
            ui.Visible = vis;
        }
    }

    public void activate() {
        foreach (var ui in buttonUi)
        {
            ui.Hide();
        }
        PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_TRIAL_MODE, 1);
        trialModeUi.Show();
        endUi.Hide();

        throwsLeft = THROWS_GIVEN;
        hitsLeft = THROWS_GIVEN;
        currentScore = 0;

        // Icons are rebuilt so the container holds exactly THROWS_GIVEN children, which
        // TryStartThrow and UpdateTextureIndex index by position.
        Utils.ClearAllChildren(throwsLeftContainer);
        for (int i = 0; i < THROWS_GIVEN; i++)
        {
            var node = new TextureRect();
            node.Texture = throwsLeftReadyTextures[flightTexIndex];
            throwsLeftContainer.AddChild(node);
        }

        currentScoreDisplay.Text = "0";
        // The stored best multiplier is shown as a score, the inverse of the formula in
        // RegisterHit: a best of 1.25 displays 25.
        currentBestDisplay.Text = Mathf.RoundToInt((PlayerDataManager.GetTrialMulti() - 1) * 100).ToString();

        dartPoolNode.ClearAll();
        stuckDartPoolNode.KnockAll(lastFrame);

        AudioManager.PlayAudio(Sfx.DARTS_BEGIN_TRIAL);
    }

    public void deactivte() {
        trialModeUi.Hide();
        endUi.Hide();
    }

    void complete() {
        cooldownLeft = COOLDOWN_DURATION;
        activationButton.Disabled = true;

        foreach (var ui in buttonTimerUi)
        {
            ui.Show();
        }

        //we are done here don't bother switching back
        DartModeControl.DeactivateModes();
    }

    public bool TryStartThrow() {
        // Refusing here keeps throwsLeft from going negative, so the icon index below stays in
        // range.
        if(throwsLeft <= 0) {
            return false;
        }

        throwsLeft--;
        // Icons empty from the right: with nine left, the first throw leaves 8 and greys child 8,
        // the last icon.
        throwsLeftContainer.GetChild<TextureRect>(throwsLeft).Texture = throwsLeftEmptyTextures[flightTexIndex];

        return true;
    }

    public void RegisterHit(long score) {
        // Hits after the round has ended are ignored.
        if(hitsLeft <= 0) {
            GD.PrintErr("_3a");
            return;
        }

        currentScore += score;
        currentScoreDisplay.Text = currentScore.ToString();

        hitsLeft--;
        if(hitsLeft <= 0) {
            endScreenFinalScore.Text = Utils.TranslationReplace("TRIAL_FINAL_SCORE", currentScore);

            var best = PlayerDataManager.GetTrialMulti();
            // The score maps to a multiplier of 1 + score / 100: a score of 250 gives 3.5.
            var tested = 1 + currentScore / 100.0;

            // Strictly greater, so matching the best counts as a fail and the end screen shows the
            // old best.
            var success = tested > best;

            AudioManager.PlayAudio(success ? Sfx.DARTS_TRIAL_OVER_WIN : Sfx.DARTS_TRIAL_OVER_LOSS);
            endScreenText.Text = success ? "TRIAL_TEXT_WIN" : "TRIAL_TEXT_FAIL";
            endScreenText.ForceCheck();
            endMultiDisplay.UpdateValue(NumberFormat.ThreeDigits(success ? tested : best));

            endUi.Show();

            PlayerDataManager.MaybeUpdateTrialMulti(tested);
            // Refreshes the button's multiplier label after the stored best may have changed.
            UpdateButtonReadout();

            // Gold queued during the round is only spawned once it ends, then the queue is emptied
            // for the next round.
            foreach (var item in queuedGoldList)
            {
                goldFallingPoolNode.SpawnGold(item.x, item.y, lastFrame, item.score, item.sizeUp, false);
            }
            queuedGoldList.Clear();
        }
    }

    public class QueuedGoldData {
        public QueuedGoldData(float x, float y, float score, bool sizeUp)
        {
            this.x = x;
            this.y = y;
            this.score = score;
            this.sizeUp = sizeUp;
        }

        internal float x;
        internal float y;
        internal float score;
        internal bool sizeUp;
    }
    public List<QueuedGoldData> queuedGoldList = [];

    public void OnUpdate(long frame, float[] input)
    {
        lastFrame = frame;

        // In mode 2 nothing else runs, so the cooldown is paused rather than counted down.
        if(DartModeControl.currentMode == 2)
        {
            return;
        }

        // The button UI reappears only in mode 0 and once the trial upgrade has been bought.
        if (!activationButton.Visible && (DartModeControl.currentMode == 0) && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsTrialMode) > 0)
        {
            foreach(var ui in buttonUi)
            {
                ui.Show();
            }
        }

        if (activationButton.Disabled)
        {
            cooldownLeft--;
            if (cooldownLeft <= 0)
            {
                activationButton.Disabled = false;

                foreach (var ui in buttonTimerUi)
                {
                    ui.Hide();
                }
            }
            else
            {
                // Remaining seconds are rounded up: with 60 ticks per second, 61 ticks left shows
                // 2.
                buttonTimerLabel.Text = Mathf.CeilToInt(cooldownLeft / (float)UpdateCoordinatorNode.FRAMES_PER_SECOND).ToString();
            }
        }
    }

    public override void _Ready()
    {
        // Paired with RemoveListener in _ExitTree so the coordinator stops calling a freed node.
        UpdateCoordinatorNode.instance.AddListener(this);

        activationButton.Pressed += DartModeControl.ActivateTrialMode;
        completeButton.Pressed += complete;

        // Static handle through which DartModeControl reaches this instance.
        DartModeControl.trialModeManager = this;

        deactivte();
        UpdateButtonReadout();

        foreach (var ui in buttonUi)
        {
            ui.Hide();
        }
        foreach (var ui in buttonTimerUi)
        {
            ui.Hide();
        }
    }

    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }

    public void OnDraw(long frame, float part)
    {
    }

    void UpdateButtonReadout()
    {
        var tested = PlayerDataManager.GetTrialMulti();
        buttonUiMuliLabel.UpdateValue(NumberFormat.ThreeDigits(tested));
    }

    public void UpdateTextureIndex(int flightLevel)
    {
        flightTexIndex = flightLevel;

        // Re-textures the existing icons in place, keeping the same split as TryStartThrow:
        // indices below throwsLeft are ready, the rest empty.
        var children = throwsLeftContainer.GetChildren();
        for (int i = 0; i < children.Count; i++)
        {
            var child = (TextureRect) children[i];
            child.Texture = i < throwsLeft ? throwsLeftReadyTextures[flightTexIndex] : throwsLeftEmptyTextures[flightTexIndex];
        }
    }

    internal void QueueGold(float x, float y, float score, bool sizeUp)
    {
        queuedGoldList.Add(new QueuedGoldData(x, y, score, sizeUp));
    }
}
