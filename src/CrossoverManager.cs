/*
 * Runs a slide-in panel where the player types two character names and claims a crossover reward.
 * Pressing claim checks both fields, locks the button and asks the Steam bridge for a ticket; the
 * steam_ticket_ready signal brings the ticket bytes to OnTicketReady, which hex-encodes them and
 * sends them with the names to FirebaseControl.SteamLogIn. The async result is deferred back to
 * OnCrossoverResult, which sets the button and instruction text for each outcome. _Process slides
 * the panel toward shouldBeOpen using openTimer, and shakes any empty or rejected field while
 * errorTimer runs from 0 to 1.
 */
using Godot;
using System;
using System.Text;
using Godot.Collections;

public partial class CrossoverManager : Node2D
{
    /// <summary>
    /// Seconds the slide takes; openTimer runs between 0 (hidden at x = -400) and this value (fully
    /// open at x = 0).
    /// </summary>
    const float DURATION = 0.72f;

    [Export] private TextureButton closeButton;
    [Export] private TextureButton claimButton;
    [Export] private Label claimLabel;
    [Export] private TextureButton idleonButton;
    [Export] private LineEdit lineEditA;
    [Export] private LineEdit lineEditB;
    [Export] private Label instructions;
    [Export] private Sprite2D lineContainerA;
    [Export] private Sprite2D lineContainerB;

    /// <summary>
    /// Set by outcomes that end the claim (success, game ownership, already claimed, unknown) so
    /// OnOpen stops re-arming the claim button; GAME_TIME and USERNAME leave it false.
    /// </summary>
    private bool resultComplete;

    private bool shouldBeOpen;
    private float openTimer;

    /// <summary>
    /// Per-field shake flags; both are cleared together once errorTimer reaches 1, and setting
    /// errorTimer to 0 restarts the shake.
    /// </summary>
    private bool lineErrorA;
    private bool lineErrorB;
    private float errorTimer;

    public override void _Ready()
    {
        // The ticket arrives asynchronously through this signal rather than as a return value of
        // Steam_StartGetTicket.
        SteamBridgeCSharp.Steam_GetGdApiBridgeForSignal().Connect("steam_ticket_ready", Callable.From<Godot.Collections.Array>(OnTicketReady));

        this.closeButton.Pressed += () => { shouldBeOpen = false; };

        this.claimButton.Pressed += () => {
            // Both names are needed; the button is locked and shows "..." until OnTicketReady or
            // OnCrossoverResult unlocks it.
            if (lineEditA.Text.Length > 0 && lineEditB.Text.Length > 0) {
                claimButton.Disabled = true;
                claimLabel.Text = "...";
                claimLabel.SelfModulate = Utils.HALF_ALPHA_COLOR;
                SteamBridgeCSharp.Steam_StartGetTicket();
                return;
            }
            if (lineEditA.Text.Length == 0) {
                lineErrorA = true;
            }
            if (lineEditB.Text.Length == 0) {
                lineErrorB = true;
            }
            errorTimer = 0.0f;
        };

        this.idleonButton.Pressed += () => { OS.ShellOpen("https://store.steampowered.com/app/1476970/IdleOn/"); };

        // Starts at the fully closed position, matching openTimer = 0.
        this.Position = new Vector2(-400.0f, 0.0F);
        this.Hide();
    }

    private void OnTicketReady(Godot.Collections.Array a)
    {
        StringBuilder hex = new();
        // Each value becomes two uppercase hex digits, e.g. 10, 255 gives "0AFF"; a value above
        // 255 would give more than two.
        foreach (int num in a)
        {
            hex.Append(num.ToString("X2"));
        }

        // The names are checked again because the fields can change while the ticket is pending;
        // on failure the button is unlocked again.
        if (lineEditA.Text.Length > 0 && lineEditB.Text.Length > 0) {    
            // Spaces become underscores, so "my hero" is sent as "my_hero".
            string charNameOne = lineEditA.Text.Replace(" ", "_");
            string charNameTwo = lineEditB.Text.Replace(" ", "_");
            FirebaseControl.SteamLogIn(charNameOne, charNameTwo, hex.ToString()).ContinueWith(task => {
                FunctionResult result = task.Result;
                // The continuation may run off the main thread, so the result is passed as an int
                // through CallDeferred to touch the UI on the main loop.
                CallDeferred(MethodName.OnCrossoverResult, (int)result);
            });
            return;
        }
        if (lineEditA.Text.Length == 0) {
            lineErrorA = true;
        }
        if (lineEditB.Text.Length == 0) {
            lineErrorB = true;
        }
        errorTimer = 0.0f;
        claimLabel.Text = "CROSSOVER_CLAIM_BTN";
        claimButton.Disabled = false;        
    }

    public void OnCrossoverResult(int result)
    {
        instructions.Text = "CROSSOVER_INPUT_NAMES";
        instructions.SelfModulate = Utils.DEFAULT_COLOR;
        switch ((FunctionResult)result)
        {
            case FunctionResult.SUCCESS:
                claimLabel.Text = "CROSSOVER_RESULT_SUCCESS";
                claimLabel.SelfModulate = new Color(0.2f, 0.8f, 0.2f, 1.0f);
                claimButton.Disabled = true;
                resultComplete = true;
                break;
            case FunctionResult.USERNAME:
                claimLabel.Text = "CROSSOVER_CLAIM_BTN";
                claimButton.Disabled = false;
                instructions.Text = "CROSSOVER_RESULT_USERNAME_ERROR";
                instructions.SelfModulate = new Color(0.75f, 0.1f, 0.1f, 1.0f);

                lineErrorA = true;
                lineErrorB = true;
                errorTimer = 0.0f;
                break;
            case FunctionResult.GAME_OWN:
                claimLabel.Text = "CROSSOVER_RESULT_GAME_ERROR";
                claimLabel.SelfModulate = new Color(0.75f, 0.1f, 0.1f, 1.0f);
                claimButton.Disabled = true;
                resultComplete = true;
                break;
            // Locks the button without setting resultComplete, so the next OnOpen unlocks it
            // again.
            case FunctionResult.GAME_TIME:
                claimLabel.Text = "CROSSOVER_RESULT_TIME_ERROR";
                claimLabel.SelfModulate = new Color(0.75f, 0.1f, 0.1f, 1.0f);
                claimButton.Disabled = true;
                break;
            case FunctionResult.ALREADY_CLAIMED:
                claimLabel.Text = "CROSSOVER_RESULT_ALREADY_CLAIMED";
                claimLabel.SelfModulate = new Color(0.1f, 0.25f, 0.1f, 1.0f);
                claimButton.Disabled = true;
                resultComplete = true;
                break;
            case FunctionResult.UNKNOWN:
                claimLabel.Text = "UNKNOWN_ERROR";
                claimLabel.SelfModulate = new Color(1.0f, 0.0f, 0.0f, 1.0f);
                claimButton.Disabled = true;
                resultComplete = true;
                break;
        }
    }

    public override void _Process(double delta)
    {
        bool updateXPos = false;
        // Opening advances openTimer up to DURATION; closing counts it down and hides the node
        // once it reaches 0 or below.
        if (openTimer < DURATION && shouldBeOpen) {
            openTimer += (float)delta;
            updateXPos = true;
            if (openTimer >= DURATION) {
                openTimer = DURATION;
            }
        }
        else if (openTimer > 0.0F && !shouldBeOpen) {
            openTimer -= (float)delta;
            updateXPos = true;
            if (openTimer <= 0) {
                this.Hide();
            }
        }

        if (updateXPos) {
            // At openTimer 0.36 the smoothstep weight is 0.5, halfway between -400 and 0.
            this.Position = new Vector2(Utils.smoothstep(-400.0F, 0.0F, openTimer / DURATION), 0.0F);
        }
        // Hover tint only applies while the button is enabled, so result colours set by
        // OnCrossoverResult are not overwritten.
        if (this.Visible && !claimButton.Disabled) {
            claimLabel.SelfModulate = claimButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;
        }
        if (this.Visible && (lineErrorA || lineErrorB)) {
            errorTimer += (float)delta;
            if (errorTimer > 1.0f) {
                errorTimer = 1.0f;
            }
            if (lineErrorA) {
                // Offset decays from about 16 px to 0 as errorTimer goes to 1, ending at x = 29;
                // the opposite 0.2 phase keeps the two fields out of step, e.g. at t = 0 field A
                // sits near 32.2 and B near 25.8.
                lineContainerA.Position = new Vector2(29.0F + 16.0F * Mathf.Sin(errorTimer * 12.0F + 0.2F) * (1.0f - errorTimer), lineContainerA.Position.Y);
            }
            if (lineErrorB) {
                lineContainerB.Position = new Vector2(29.0F + 16.0F * Mathf.Sin(errorTimer * 12.0F - 0.2F) * (1.0f - errorTimer), lineContainerB.Position.Y);
            }
            if (errorTimer >= 1.0f) {
                lineErrorA = false;
                lineErrorB = false;
            }
        }
    }

    public void Open() {
        shouldBeOpen = true;
        Show();
        OnOpen();
    }
    /// <summary>
    /// Only clears the flag; _Process slides the panel out and hides it.
    /// </summary>
    public void Close() {
        shouldBeOpen = false;
    }

    internal void Toggle() {
        shouldBeOpen = !shouldBeOpen;
        if (shouldBeOpen) {
            Show();
            OnOpen();
        }
    }

    private void OnOpen()
    {
        // After a final outcome the panel keeps showing that result on every reopen.
        if (resultComplete) {
            return;
        }

        claimLabel.Text = "CROSSOVER_CLAIM_BTN";
        claimButton.Disabled = false;
        instructions.Text = "CROSSOVER_INPUT_NAMES";
        instructions.SelfModulate = Utils.DEFAULT_COLOR;

        // errorTimer at 1 makes the next visible frame put any shaking field back at x = 29 and
        // clear both flags.
        errorTimer = 1.0f;
    }

}
