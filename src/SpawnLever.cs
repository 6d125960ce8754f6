/*
 * Runs a lever, hidden until the PachinkoAutoLever upgrade has a level above zero, whose clicks
 * cycle currentLeverState from 0 up to currentMaxState and back to 0. Each click saves the state
 * through PlayerDataManager and swaps the top texture. The state maps to a fraction of a quarter
 * turn, which _Process eases toward over ROTATION_DURATION seconds while the top sprite
 * counter-rotates to stay upright. As a level-up listener it raises the maximum from 1 to 2 once
 * PachinkoSuperAutoLever is owned.
 */
using Godot;
using static Godot.Mathf;

public partial class SpawnLever : Node2D, LevelUpListener
{
    [Export]
    private Texture2D[] leverTopTex;
    [Export]
    private Node2D pivot;
    [Export]
    private Sprite2D leverTopSprite;
    [Export]
    private BaseButton leverButton;
    public int currentLeverState;
    public int currentMaxState = 1;

    private bool isRotating;

    private const float ROTATION_DURATION = 0.36f;
    private float startRotation;
    private float desiredRotation;
    private float rotationTimer;

    public override void _Ready()
    {
        // Hidden until the PachinkoAutoLever upgrade is owned; the OnLevelUp call below may show it.
        Visible = false;
        leverButton.Pressed += OnPress;
        PlayerDataManager.AddListener(this);
        OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());

        if (!Visible) return;
        int previousState = currentLeverState;
        currentLeverState = PlayerDataManager.GetLeverState();
        // A saved state equal to the default 0 needs no change; any other saved state snaps
        // straight to its angle without animating.
        if (currentLeverState == previousState) return;
        leverTopSprite.Texture = leverTopTex[currentLeverState];
        isRotating = false;
        // With max 2, state 1 sits at Pi/4 and state 2 at Pi/2; with max 1, state 1 sits at Pi/2.
        pivot.Rotation = (Pi / 2) * ((float) currentLeverState / currentMaxState);
        leverTopSprite.Rotation = -pivot.Rotation;
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }
    public override void _Process(double delta)
    {
        if (!isRotating)
            return;
        rotationTimer += (float) delta;
        // On the frame that passes the duration, the weight clamps to 1 and the animation stops.
        float rotationWeight = rotationTimer / ROTATION_DURATION;
        if (rotationWeight > 1) {
            rotationWeight = 1;
            isRotating = false;
        }
        pivot.Rotation = Utils.smoothstep(startRotation, desiredRotation, rotationWeight);
        leverTopSprite.Rotation = -pivot.Rotation;
    }

    public void OnPress()
    {
        currentLeverState++;
        // With max 1 presses toggle between 0 and 1; with max 2 they run 0, 1, 2, then back to 0.
        currentLeverState %= currentMaxState + 1;
        PlayerDataManager.SetLeverState(currentLeverState);
        leverTopSprite.Texture = leverTopTex[currentLeverState];
        isRotating = true;
        startRotation = pivot.Rotation;
        desiredRotation = (Pi / 2) * ((float) currentLeverState / currentMaxState);
        rotationTimer = 0;
    }

    public void OnLevelUp(long[] upgradeLevels)
    {
        if (!Visible && upgradeLevels[(int) UpgradeIndex.PachinkoAutoLever] > 0) Visible = true;
        if (currentMaxState < 2 && upgradeLevels[(int) UpgradeIndex.PachinkoSuperAutoLever] > 0) UnlockSuperMode();
    }

    public void UnlockSuperMode() {
        currentMaxState = 2;
        // Only state 1 changes angle when the max becomes 2, moving from Pi/2 to Pi/4; state 0
        // keeps its angle.
        if (currentLeverState != 1) return;
        isRotating = true;
        startRotation = pivot.Rotation;
        desiredRotation = (Pi / 4);
        rotationTimer = 0;
    }
}
