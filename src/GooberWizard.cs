/*
 * Shows an animated wizard once the DartsMagicGoober upgrade level is above zero, which OnUpdate
 * checks on each tick from the coordinator it joins in _Ready. Until then it stays hidden and its
 * button does nothing. While active, _Process occasionally jumps the animation between frames, and
 * the button toggles the magic UI.
 */
using Godot;

public partial class GooberWizard : Node2D, LoopListener
{
    [Export] public AnimatedSprite2D anim;
    [Export] public BaseButton button;
    [Export] public MagicManager magicUiManager;
    /// <summary>
    /// Starting at -1 makes the first frame seen count as a change.
    /// </summary>
    private int prevFrame = -1;//very low-impact basically no draw

    public bool active = false;
    public bool isGolden = false;
    public override void _Ready()
    {
        UpdateCoordinatorNode.instance.AddListener(this);
        Visible = false;
        anim.Play();
        button.Pressed += ToggleMagicUi;
    }

    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }

    public override void _Process(double delta)
    {
        if (!active)
        {
            return;
        }
        int frame = anim.Frame;
        // Acting only on a frame change gives each frame one 30% roll, not one per process tick.
        if (frame != prevFrame)
        {
            //nice case-statement situation here -- we create a waterfall if we see frame 
            if (frame == 1)
            {
                if (GD.Randf() < 0.3f)
                {
                    anim.Frame = 14;
                    // Frame is updated too, so prevFrame records the frame now showing.
                    frame = 14;
                }
            }
            else if (frame == 13)
            {
                if (GD.Randf() < 0.3f)
                {
                    anim.Frame = 3;
                    frame = 3;
                }
            }
            prevFrame = frame;
        }
    }

    public void OnUpdate(long frame, float[] input)
    {
        if (!active)
        {
            if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsMagicGoober) > 0)
            {
                active = true;
                Visible = true;
            }
            // Activation is one-way here; once active, OnUpdate does nothing more.
            return;//next case we run magic ui 
        }
    }
    private void ToggleMagicUi()
    {
        if(!active)
        {
            return;
        }
        magicUiManager.ToggleMagicUi();
    }

    public void OnDraw(long frame, float part)
    {
    }

    public void OnJackpot()
    {
        anim.Play("gold");
        isGolden = true; // so its an indefinite shift.
    }
}
