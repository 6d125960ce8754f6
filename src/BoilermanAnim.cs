/*
 * Plays a looping idle scene built from many AnimatedSprite2D parts, plus a one-time intro
 * cutscene. Idle loops chain through the AnimationFinished handlers wired in _Ready. _Process does
 * the per-frame work: the start countdown, the phone-arm tween, the thrown-phone motion,
 * frame-keyed sound effects, the right-arm timing and the sfx volume fade. Once QueueStart's
 * countdown runs out, the cutscene moves along handlers in this order: rightArmStartA, then head
 * "start", then the start clips, then the phone sequence, then the idle arms again. The crate
 * spill at frame 12 starts a second chain: theGuyFall, then theGuyStroll, then moveButton, then
 * exit, then the audio dims. Reset restores the initial state and restarts the idle loops.
 */
using Godot;
using static AudioManager;
using static Utils;

public partial class BoilermanAnim : Node2D
{
    [Export] AnimatedSprite2D backArmWheel;
    [Export] AnimatedSprite2D backArmPull;
    [Export] AnimatedSprite2D[] frontArm;
    [Export] AnimatedSprite2D middleArm;
    [Export] AnimatedSprite2D middleArmFx;
    [Export] AnimatedSprite2D rightArm;
    [Export] AnimatedSprite2D head;
    [Export] AnimatedSprite2D rightArmStartA;
    [Export] AnimatedSprite2D rightArmStartB;
    [Export] AnimatedSprite2D middleArmStart;
    [Export] AnimatedSprite2D forwardArmStart;
    [Export] AnimatedSprite2D headStart;
    [Export] AnimatedSprite2D crateStill;
    [Export] AnimatedSprite2D crateSpill;
    [Export] AnimatedSprite2D crateCollect;
    [Export] AnimatedSprite2D theGuyFall;
    [Export] AnimatedSprite2D theGuyStroll;
    [Export] TextureButton moveButton;

    [Export] Node2D forwardArmPhoneMode;
    [Export] Node2D forwardArmForearmPivot;
    [Export] Sprite2D fowardArmEmptySprite;
    [Export] Sprite2D fowardArmPhoneSprite;
    [Export] Sprite2D thrownPhoneSprite;

    /// <summary>
    /// A phoneIndex of 0 means the phone sequence is inactive. Values 1 to 5 select the current
    /// segment, and phoneTimer counts seconds within that segment.
    /// </summary>
    private int phoneIndex;
    private float phoneTimer;
    private float thrownVelY = -480f;
    /// <summary>
    /// Duration in seconds of each phone segment, indexed by phoneIndex. Entry 0 is never read as a
    /// duration, and the array length of 6 is where the sequence ends.
    /// </summary>
    private static float[] phoneTimeToIndex = [0f, 1f, 0.5f, 0.5f, 0.2f, 1f];
    /// <summary>
    /// The value phoneTimer is reset to when the segment at that index ends. After segment 1, for
    /// example, the timer becomes -2.7, so segment 2 (0.5 s) gives phoneTime values from -5.4 that
    /// only reach 0 after 2.7 s and 1 after 3.2 s.
    /// </summary>
    private static float[] phoneDelayAtIndex = [0f, -2.7f, -4.8f, 0f, 0f, 0f];
    /// <summary>
    /// Pairs of (phone-mode rotation, forearm rotation) in degrees. Segment k interpolates from
    /// pair k-1 to pair k, and pair 0 is the pose applied when headStart finishes.
    /// </summary>
    private static float[] phoneRotationDegArray = [
        -40f, 0f,
        0f, 32f,
        -5f, 5f, -16f, -12f,
        5f, 15f, -45f, 0f];
    /// <summary>
    /// phoneIndex values at which the mumble sound plays and the phone is thrown.
    /// </summary>
    private const int PHONE_TALK = 2;
    private const int PHONE_THROW = 5;
    /// <summary>
    /// middleArmFx frames on which the blowtorch sound plays.
    /// </summary>
    private static int[] BLOWTORCH_FRAMES = [24, 41, 73];
    private int currentBlowtorchFrame = 0;
    /// <summary>
    /// The last seen frame of each tracked sprite, so a sound fires once when its frame is reached
    /// rather than on every _Process call.
    /// </summary>
    private int currentFrameForCrateImpact = 0;
    private int currentFrameForChainSfx = 0;
    private bool phoneRingDone;
    private const string DEFAULT = "default";

    /// <summary>
    /// Seconds left before the right arm picks its next clip. Zero or below means nothing is
    /// pending.
    /// </summary>
    private float rightArmDelay;
    private bool startedCrateSpill;

    private bool hasStarted;

    private MainMenuManager mainMenuManager;
    private bool gotInput;
    /// <summary>
    /// Seconds between QueueStart and the start of the cutscene. While it is above zero,
    /// frontArm[1] does not hand back to frontArm[0], and middleArmFx is not restarted.
    /// </summary>
    private float startCountdown;
    private bool dimAudio;
    /// <summary>
    /// Fades in at 0.5 per second (0 to 1 in 2 s) and out at 0.2 per second once dimAudio is set.
    /// </summary>
    private float sfxVolume;

    public override void _Ready()
    {
        // The two front-arm clips alternate: each one's finish plays the other and swaps
        // visibility. The Visible checks ignore finishes from the hidden clip, and the loop stops
        // once hasStarted is set.
        frontArm[0].AnimationFinished += () =>
        {
            if (hasStarted)
                return;

            if (!frontArm[0].Visible)
                return;

            frontArm[1].Play(DEFAULT);
            frontArm[0].Hide();
            frontArm[1].Show();
        };
        frontArm[1].AnimationFinished += () =>
        {
            if (hasStarted)
                return;

            if (startCountdown > 0)
                return;

            if (!frontArm[1].Visible)
                return;

            frontArm[0].Play(DEFAULT);
            frontArm[1].Hide();
            frontArm[0].Show();
        };
        // middleArm restarts itself. Each restart also restarts the blowtorch fx and resets
        // currentBlowtorchFrame so the sound frames can trigger again.
        middleArm.AnimationFinished += () =>
        {
            if (!middleArm.Visible)
                return;

            middleArm.Play(DEFAULT);

            if (startCountdown > 0)
                return;

            middleArmFx.Show();
            middleArmFx.Play(DEFAULT);
            currentBlowtorchFrame = 0;
        };

        backArmWheel.AnimationFinished += () =>
        {
            // There is a 36% chance of the "_B" variant, which comes with the wheel sound.
            if (GD.Randf() < 0.36f)
            {
                backArmWheel.Play(DEFAULT + "_B");
                PlayAudio(Sfx.BOILER_WHEEL_SPIN);
            }
            else backArmWheel.Play(DEFAULT);
        };
        backArmPull.AnimationFinished += () =>
        {
            // The check on the current animation stops "_B" from playing twice in a row.
            if (backArmPull.Animation != DEFAULT + "_B" && GD.Randf() < 0.36f)
                backArmPull.Play(DEFAULT + "_B");
            else
                backArmPull.Play(DEFAULT);
        };
        rightArm.AnimationFinished += () =>
        {
            // A finished right-arm clip schedules the next one after a random delay: up to 0.2 s
            // after "default2" and up to 2 s after any other clip. _Process chooses the clip when
            // the delay runs out.
            if (rightArm.Animation == "default2")
                rightArmDelay = GD.Randf() * 0.2f;
            else
                rightArmDelay = GD.Randf() * 2f;
        };
        rightArmStartA.AnimationFinished += () =>
        {
            // rightArmStartA runs in two stages. The DEFAULT stage's finish starts head "start",
            // and the "default2" stage's finish hands over to rightArmStartB and the crate
            // collect.
            if (rightArmStartA.Animation == DEFAULT)
            {
                head.Play("start");
                rightArmStartA.Play("default2");
            }
            else
            {
                rightArmStartA.Hide();
                rightArmStartB.Show();
                rightArmStartB.Play(DEFAULT);
                crateSpill.Hide();
                crateCollect.Show();
                crateCollect.Play(DEFAULT);
                PlayAudio(Sfx.BOILER_BOX_PICKUP);
            }
        };
        rightArmStartB.AnimationFinished += () =>
        {
            rightArmStartB.Hide();
            rightArm.Show();
            rightArm.Play(DEFAULT);
            rightArmDelay = 0f;
        };
        // The finish of head's clip swaps the head, middle arm and front arm to their start clips
        // and pauses both back arms until headStart finishes.
        head.AnimationFinished += () =>
        {
            head.Hide();
            headStart.Show();
            headStart.Play(DEFAULT);

            middleArm.Hide();
            middleArmFx.Hide();
            middleArmStart.Show();
            middleArmStart.Play(DEFAULT);

            frontArm[0].Hide();
            frontArm[1].Hide();
            forwardArmStart.Show();
            forwardArmStart.Play(DEFAULT);

            backArmPull.Pause();
            backArmWheel.Pause();
        };
        headStart.AnimationFinished += () =>
        {
            headStart.Hide();
            head.Show();
            head.Play(DEFAULT);
            // Setting phoneIndex to 1 begins the phone sequence in _Process from pose pair 0,
            // which is applied here so there is no jump.
            phoneIndex = 1;
            forwardArmPhoneMode.Show();
            forwardArmPhoneMode.RotationDegrees = phoneRotationDegArray[0];
            forwardArmForearmPivot.RotationDegrees = phoneRotationDegArray[1];
            forwardArmStart.Hide();
            backArmPull.Play();
            backArmWheel.Play();
        };
        middleArmStart.AnimationFinished += () =>
        {
            middleArmStart.Hide();
            middleArm.Show();
            middleArm.Play(DEFAULT);
            // middleArm is parked at frame 144 and paused until the phone sequence ends and
            // _Process plays it again.
            middleArm.Frame = 144;
            middleArm.Pause();
        };
        theGuyFall.AnimationFinished += () =>
        {
            theGuyFall.Hide();
            theGuyStroll.Show();
            theGuyStroll.Play(DEFAULT);
        };
        theGuyStroll.AnimationFinished += () =>
        {
            // theGuyStroll has two clips. Finishing DEFAULT reveals the move button, and finishing
            // "exit" hides the figure and starts the audio fade.
            if (theGuyStroll.Animation == DEFAULT)
            {
                moveButton.Show();
            }
            else
            {
                theGuyStroll.Hide();
                dimAudio = true;
            }
        };
        moveButton.Pressed += () =>
        {
            moveButton.Hide();
            mainMenuManager.StartZoom();
            theGuyStroll.Play("exit");
            PlayAudio(Sfx.BOILER_EXIT);
        };

        // Reset frames so the loops begin in sync when the scene first loads.
        backArmWheel.Frame = 0;
        backArmPull.Frame = 0;
        frontArm[1].Frame = 0;
        middleArm.Frame = 0;
        middleArmFx.Frame = 0;
        rightArm.Frame = 0;
        head.Frame = 0;
        SetInitialValsAndVis();
    }

    /// <summary>
    /// Play is called before Frame is set, so each loop starts at frame 0 even if that animation
    /// was already current.
    /// </summary>
    internal void StartPlaying()
    {
        backArmWheel.Play(DEFAULT);
        backArmWheel.Frame = 0;
        backArmPull.Play(DEFAULT);
        backArmPull.Frame = 0;
        frontArm[1].Play(DEFAULT);
        frontArm[1].Frame = 0;
        middleArm.Play(DEFAULT);
        middleArm.Frame = 0;
        middleArmFx.Play(DEFAULT);
        middleArmFx.Frame = 0;
        rightArm.Play(DEFAULT);
        rightArm.Frame = 0;
        head.Play(DEFAULT);
        head.Frame = 0;
    }

    public override void _Process(double delta)
    {
        // The countdown only runs after QueueStart and only until the cutscene has begun.
        if (gotInput && !hasStarted)
        {
            startCountdown -= (float)delta;
            if (startCountdown <= 0f)
            {
                hasStarted = true;
                rightArm.Hide();
                rightArmStartA.Show();
                rightArmStartA.Play(DEFAULT);
            }
        }

        if (phoneIndex > 0)
        {
            phoneTimer += (float)delta;
            // This normalises the segment time to 0 to 1. Negative values come from the delays in
            // phoneDelayAtIndex.
            float phoneTime = phoneTimer / phoneTimeToIndex[phoneIndex];
            forwardArmPhoneMode.RotationDegrees = smoothstep(phoneRotationDegArray[(phoneIndex - 1) * 2], phoneRotationDegArray[phoneIndex * 2], phoneTime);
            forwardArmForearmPivot.RotationDegrees = smoothstep(phoneRotationDegArray[(phoneIndex - 1) * 2 + 1], phoneRotationDegArray[phoneIndex * 2 + 1], phoneTime);
            // When a segment ends, the timer is set to the next delay and the index advances. This
            // triggers the talk sound at index 2 and the throw at index 5.
            if (phoneTime > 1f)
            {
                phoneTimer = phoneDelayAtIndex[phoneIndex];
                phoneIndex++;
                if (phoneIndex == PHONE_TALK)
                {
                    PlayAudio(Sfx.BOILER_PHONE_MUMBLE);
                }
                if (phoneIndex == PHONE_THROW)
                {
                    fowardArmPhoneSprite.Hide();
                    fowardArmEmptySprite.Show();
                    thrownPhoneSprite.Show();
                    PlayAudio(Sfx.BOILER_PHONE_THROW);
                }
                // After segment 5 the sequence stops, and the front-arm and middle-arm idle loops
                // resume.
                if (phoneIndex >= phoneTimeToIndex.Length)
                {
                    phoneIndex = 0;
                    frontArm[0].Show();
                    frontArm[0].Frame = 0;
                    frontArm[0].Play();
                    middleArm.Play(DEFAULT);
                }
            }
        }
        // The thrown phone moves like a projectile: it starts at 480 px/s upward, gains 560 px/s²
        // downward, drifts left at 144 px/s and spins at 7.2 rad/s. Only SetInitialValsAndVis
        // hides it.
        if (thrownPhoneSprite.Visible)
        {
            thrownPhoneSprite.Rotate(7.2f * (float)delta);
            thrownVelY = thrownVelY + (float)delta * 560f;
            thrownPhoneSprite.Translate((float)delta * new Vector2(-144f, thrownVelY));
        }
        if (middleArmFx.Visible)
        {
            int currentFrame = middleArmFx.Frame;
            // Only a rising frame counts, because the wrap back to 0 is handled by resetting
            // currentBlowtorchFrame in middleArm's handler.
            if (currentFrame > currentBlowtorchFrame)
            {
                currentBlowtorchFrame = currentFrame;
                for (int i = 0; i < BLOWTORCH_FRAMES.Length; i++)
                {
                    if (BLOWTORCH_FRAMES[i] == currentBlowtorchFrame)
                        PlayAudio(Sfx.BOILER_BLOWTORCH);
                }
            }
        }
        if (rightArmDelay > 0)
        {
            rightArmDelay -= (float)delta;
            if (rightArmDelay <= 0f)
            {
                // After "default2" the arm always returns to DEFAULT. Otherwise it picks "_B" with
                // a 36% chance and "default2" in the remaining cases.
                if (rightArm.Animation == "default2")
                {
                    rightArm.Play(DEFAULT);
                }
                else if (GD.Randf() < 0.36f)
                {
                    rightArm.Play(DEFAULT + "_B");
                }
                else
                {
                    rightArm.Play("default2");
                }
            }
        }
        // The ring plays once, when the stroll clip reaches frame 259.
        if (theGuyStroll.Visible && theGuyStroll.Animation == DEFAULT && !phoneRingDone && theGuyStroll.Frame >= 259)
        {
            phoneRingDone = true;
            PlayAudio(Sfx.BOILER_PHONE_RING);
        }
        // startedCrateSpill ensures that frame 12 of rightArmStartA starts the crate spill, the
        // fall and the menu's cutscene callback only once.
        if (rightArmStartA.Frame == 12 && !startedCrateSpill)
        {
            startedCrateSpill = true;
            crateStill.Hide();
            crateSpill.Show();
            crateSpill.Play(DEFAULT);
            theGuyFall.Show();
            theGuyFall.Play(DEFAULT);
            PlayAudio(Sfx.BOILER_CUTSCENE_START);
            mainMenuManager.CutsceneStart();
        }

        if (frontArm[1].Visible)
        {
            int currentFrame = frontArm[1].Frame;
            if (currentFrame != currentFrameForCrateImpact)
            {
                currentFrameForCrateImpact = currentFrame;
                // The crate impact sound and the crate's own clip are tied to frame 102 of
                // frontArm[1].
                if (currentFrameForCrateImpact == 102)
                {
                    crateStill.Play(DEFAULT);
                    PlayAudio(Sfx.BOILER_PUPPET_THROW_IMPACT);
                }
            }
        }
        if (backArmPull.Animation == DEFAULT)
        {
            int currentFrame = backArmPull.Frame;
            if (currentFrame != currentFrameForChainSfx)
            {
                currentFrameForChainSfx = currentFrame;
                // The chain sound plays on frames 29 and 96 of the default pull clip, not on the
                // "_B" variant.
                if (currentFrameForChainSfx == 29 || currentFrameForChainSfx == 96)
                {
                    PlayAudio(Sfx.BOILER_CHAIN_PULL);
                }
            }
        }
        if (dimAudio)
        {
            // The return skips the fade-in so the two fades never cancel each other.
            sfxVolume = clamp(sfxVolume - (float)delta / 5f, 0f, 1f);
            return;
        }
        sfxVolume = clamp(sfxVolume + (float)delta / 2f, 0f, 1f);
    }

    internal void RegisterCallback(MainMenuManager mainMenuManager)
    {
        this.mainMenuManager = mainMenuManager;
    }
    /// <summary>
    /// Repeated calls are ignored until Reset clears gotInput, so the 3 s countdown cannot be
    /// restarted midway.
    /// </summary>
    internal void QueueStart()
    {
        if (gotInput)
            return;

        gotInput = true;
        startCountdown = 3f;
    }
    private void PlayAudio(Sfx sfx)
    {
        // Each effect plays at the current faded volume, so sounds at scene start and during the
        // dim are quieter.
        AudioManager.PlayAudio(sfx, sfxVolume, 1f);
    }
    /// <summary>
    /// This restores every timer and flag and sets the initial visibility: idle parts are shown and
    /// every cutscene or alternate part is hidden. sfxVolume starts at 0 so the sound fades in.
    /// </summary>
    private void SetInitialValsAndVis()
    {
        phoneIndex = 0;
        phoneTimer = 0f;
        thrownVelY = -480f;
        phoneRingDone = false;
        rightArmDelay = 0f;
        startedCrateSpill = false;
        hasStarted = false;
        gotInput = false;
        startCountdown = 0f;
        sfxVolume = 0f;
        backArmWheel.Show();
        backArmPull.Show();
        frontArm[1].Show();
        middleArm.Show();
        middleArmFx.Show();
        rightArm.Show();
        head.Show();
        fowardArmPhoneSprite.Show();
        crateStill.Show();
        frontArm[0].Hide();
        crateSpill.Hide();
        crateCollect.Hide();
        theGuyFall.Hide();
        theGuyStroll.Hide();
        thrownPhoneSprite.Hide();
        forwardArmPhoneMode.Hide();
        fowardArmEmptySprite.Hide();
        rightArmStartA.Hide();
        rightArmStartB.Hide();
        middleArmStart.Hide();
        forwardArmStart.Hide();
        headStart.Hide();
        moveButton.Hide();
        dimAudio = false;
    }
    internal void Reset()
    {
        // The state must be restored before the loops restart, so the idle clips start from frame
        // 0 with a clean state.
        SetInitialValsAndVis();
        StartPlaying();
    }
    internal void Continue()
    {
        // This only starts the audio fade-out and leaves the animations running.
        dimAudio = true;
    }
}
