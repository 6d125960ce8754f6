/*
 * Runs the darts scene's intro and exit cutscenes by chaining animated sprites. Each
 * AnimationFinished handler hides its sprite and starts the next step, while _Process moves the
 * runner, plays one-shot sounds at frame thresholds and frees the node after the exit. The intro
 * goes StartIntro, then dartBegin, then the bodyguard button appears, then AfterBodyguardAnimIn
 * plays dartPickup and completes the intro. The exit goes OnGoPressedForReal, then spin, running,
 * an optional rat pet, running again, and finally exitAnim, which hands off to ChangeSceneManager.
 */
using Godot;

public partial class DartsIntroExitCoordinator : Node2D, BodyguardListener {
    [Export] private Bodyguard BodyguardAndGoButton;
    [Export] private GatlingGoober gatlingGoober;
    [Export] private Sprite2D idleDart;
    [Export] private Sprite2D wallDart;
    [Export] private AnimatedSprite2D dartBegin, dartPickup, dartSpin, runningAnim, ratPet, exitAnim;

    private bool isRunning = false;
    private bool petGoober = false;
    private bool shouldDelete = false;
    private float deleteTime = 2;

    private bool playingDartMusic = false;
    private bool playingCrawlSfx = false;
    private bool playingLandingSfx = false;
    private bool playingPickupSparkle = false;
    private bool playingSpinSound = false;
    private bool hasPlayedCrawlSfx = false;
    private int lastRunFrameForSfx;                 // EXIT_FOOTSTEP at frame 5
    private int lastPetFrame;                       // rat handoff at frame 16

    /// <summary>
    /// Assigned at the end of _Ready, so calling StartIntro before then dereferences null.
    /// </summary>
    private static DartsIntroExitCoordinator instance;

    public override void _Ready() {
        idleDart.Visible = IntroManager.INTRO_MODE;
        wallDart.Hide();
        dartBegin.Hide();
        dartPickup.Hide();
        dartSpin.Hide();
        runningAnim.Hide();
        ratPet.Hide();
        exitAnim.Hide();

        // Outside intro mode the button shows at once; in intro mode it waits for dartBegin to
        // finish.
        BodyguardAndGoButton.Visible = !IntroManager.INTRO_MODE;

        dartBegin.AnimationFinished += () => {
            BodyguardAndGoButton.Visible = true;
        };
        BodyguardAndGoButton.AddBodyguardListener(this);

        dartPickup.AnimationFinished += () => {
            dartPickup.Hide();
            IntroManager.CompleteIntro();
        };

        dartSpin.AnimationFinished += () => {
            dartSpin.Hide();
            wallDart.Show();
            runningAnim.Show();
            runningAnim.Play();
            runningAnim.SpeedScale = 1.4f;
            // Running starts at frame 1 and 1.4x speed; the ratPet handler does not reset
            // SpeedScale, so the second leg keeps 1.4x.
            runningAnim.Frame = 1;
            isRunning = true;
            gatlingGoober.ZIndex = 102;
        };

        ratPet.AnimationFinished += () => {
            ratPet.Hide();
            runningAnim.Show();
            runningAnim.Play();
            runningAnim.Frame = 4;
            isRunning = true;
        };

        exitAnim.AnimationFinished += () => {
            gatlingGoober.ZIndex = 0;
            exitAnim.Hide();
            ChangeSceneManager.CompleteExit(1);
            shouldDelete = true;
            deleteTime = 1;
        };

        instance = this;
    }

    public override void _Process(double delta) {
        if (isRunning) {
            // The speed is 120 px/s times SpeedScale, so at 1.4 the runner moves 168 px per
            // second.
            runningAnim.Position += (float)delta * new Vector2(120 * runningAnim.SpeedScale, 0);
            // petGoober makes the pet happen at most once, and only while the goober is visible.
            // Snapping X to 289 means running resumes from a fixed spot after the pet.
            if (gatlingGoober.Visible && !petGoober && runningAnim.Position.X > 265) {
                isRunning = false;
                petGoober = true;
                runningAnim.Position = new Vector2(289, runningAnim.Position.Y);
                runningAnim.Hide();
                gatlingGoober.Hide();
                gatlingGoober.pause = true;
                ratPet.Show();
                ratPet.Play();
            }
            // Past X 843 the run ends and exitAnim takes over; its finish handler completes the
            // scene exit.
            if (runningAnim.Position.X > 843) {
                isRunning = false;
                runningAnim.Hide();
                exitAnim.Show();
                exitAnim.Play();
            }

            // Comparing against the last frame fires the footstep once each time the loop enters
            // frame 5, not on every tick spent there.
            int frame = runningAnim.Frame;
            if (frame != lastRunFrameForSfx) {
                lastRunFrameForSfx = frame;
                if (frame == 5) AudioManager.PlayAudioWithInfo(Sfx.EXIT_FOOTSTEP, 0);
            }
        }

        // Each flag makes its sound one-shot: crawl after frame 4, music after 36, landing after
        // 64.
        if (dartBegin.Visible) {
            if (!playingDartMusic && dartBegin.Frame > 36) {
                playingDartMusic = true;
                AudioManager.QueueMusic(MusicIndex.MUSIC_DARTS);
            }
            if (!playingCrawlSfx && dartBegin.Frame > 4) {
                playingCrawlSfx = true;
                AudioManager.PlayAudio(Sfx.INTRO_CRAWL);
            }
            if (!playingLandingSfx && dartBegin.Frame > 64) {
                playingLandingSfx = true;
                AudioManager.PlayAudio(Sfx.INTRO_LAND);
            }
        }

        if (dartPickup.Visible && !playingPickupSparkle && dartPickup.Frame > 6) {
            playingPickupSparkle = true;
            AudioManager.PlayAudio(Sfx.INTRO_DART_PICKUP);
        }

        if (dartSpin.Visible && !playingSpinSound && dartSpin.Frame >= 24) {
            playingSpinSound = true;
            AudioManager.PlayAudio(Sfx.DARTS_EXIT_SPIN);
        }

        if (ratPet.Visible) {
            int ratFrame = ratPet.Frame;
            // The same frame-change check brings the goober back exactly once per pass through
            // frame 16.
            if (ratFrame != lastPetFrame) {
                lastPetFrame = ratFrame;
                if (ratFrame == 16) {
                    gatlingGoober.Show();
                    gatlingGoober.pause = false;
                }
            }
        }

        if (exitAnim.Visible && !hasPlayedCrawlSfx && exitAnim.Frame > 18) {
            hasPlayedCrawlSfx = true;
            AudioManager.PlayAudio(Sfx.EXIT_CRAWL);
        }

        // The exit handler sets a 1-second countdown before the node removes itself.
        if (shouldDelete) {
            deleteTime -= (float)delta;
            if (deleteTime < 0) {
                QueueFree();
            }
        }
    }

    public static void StartIntro() {
        instance.dartBegin.Visible = true;
        instance.dartBegin.Play();
        instance.idleDart.Show();
    }

    /// <summary>
    /// This is the bodyguard listener callback; outside intro mode it does nothing.
    /// </summary>
    public void AfterBodyguardAnimIn() {
        if (!IntroManager.INTRO_MODE) return;
        //Armed dart pickup cutscene: the idle + begin helpers from StartIntro go away
        //and the in-world dart plays its pickup.
        idleDart.Hide();
        dartBegin.Hide();
        dartPickup.Show();
        dartPickup.Play();
    }

    /// <summary>
    /// This starts the exit chain; the dartSpin finish handler launches the running animation.
    /// </summary>
    public void OnGoPressedForReal() {
        ChangeSceneManager.StartExit();
        dartSpin.Show();
        dartSpin.Play();
    }
}
