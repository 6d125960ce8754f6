/*
 * Runs a level's exit sequence once the bodyguard listener reports that go was pressed: a run
 * animation, then an exit crawl animation, after which the scene manager is told the exit is
 * complete and the node frees itself. _Ready registers this node as a listener and wires the two
 * AnimationFinished handlers, so OnGoPressedForReal only has to start the run, and each finished
 * animation starts the next step. _Process polls the visible animation's frame every tick to play
 * footstep, cheer or slip, and crawl sounds, using flags so the one-shot sounds fire once.
 */
using Godot;


public partial class GenericExitCoordinator: Node2D, BodyguardListener {
    [Export]
    private int currentWorld;
    [Export]
    private Bodyguard BodyguardAndGoButton;
    [Export]
    private SpriteFrames runAnimFrames;
    [Export]
    private Vector2 runOffset;
    [Export]
    private AnimatedSprite2D runAnimation;
    [Export]
    private AnimatedSprite2D exitAnim;
    /// <summary>
    /// The countdown runs only after shouldDelete is set; the exit handler then replaces the 2.0
    /// default with 1.0, so the node is freed about one second after the crawl ends.
    /// </summary>
    private bool shouldDelete = false;
    private float deleteTime = 2.0f;
    /// <summary>
    /// Lets the run sound logic run once per frame change instead of every tick.
    /// </summary>
    private int lastRunFrameForSfx;
    /// <summary>
    /// Cheer plays in worlds 1 and 4, slip in world 3; both are compared with &gt;= so a frame
    /// skipped between ticks still triggers them.
    /// </summary>
    private const int CHEER_FRAME = 37;
    private const int SLIP_FRAME = 47;
    private bool hasPlayedSfx = false;
    private bool hasPlayedCrawlSfx = false;

    public override void _Ready() {
        BodyguardAndGoButton.AddBodyguardListener(this);
        runAnimation.SpriteFrames = runAnimFrames;
        // Added to the existing position, so runOffset shifts the sprite relative to where the
        // scene placed it.
        runAnimation.Position += runOffset;
        runAnimation.Hide();
        exitAnim.Hide();
        runAnimation.AnimationFinished += () => {
            runAnimation.Hide();
            exitAnim.Show();
            exitAnim.Play();
        };
        exitAnim.AnimationFinished += () => {
            exitAnim.Hide();
            // As far as the game is concerned, we've left the level now
            ChangeSceneManager.CompleteExit(currentWorld + 1);
            shouldDelete = true;
            deleteTime = 1.0f;
        };
    }
    public override void _Process(double delta) {
        // Play footstep sounds on specific frames of the run animation
        if (runAnimation.Visible) {
            int currentFrame = runAnimation.Frame;
            if (currentFrame != lastRunFrameForSfx) {
                lastRunFrameForSfx = currentFrame;

                // Both one-shots share hasPlayedSfx, so at most one of them plays per exit.
                if (!hasPlayedSfx && (currentWorld == 1 || currentWorld == 4) && currentFrame >= CHEER_FRAME) {
                    hasPlayedSfx = true;
                    AudioManager.PlayAudio(Sfx.EXIT_FOOTSTEP_CELEBRATION);
                } else if (!hasPlayedSfx && currentWorld == 3 && currentFrame >= SLIP_FRAME) {
                    hasPlayedSfx = true;
                    AudioManager.PlayAudio(Sfx.EXIT_FOOTSTEP_FALL);
                }

                // A footstep plays when frame % 12 equals phase: in world 1, frames 8, 20 and 32
                // play, frames 40–70 are silent, then 74, 86 and so on. In world 3, frames 8
                // through 44 step and then 121, 133 and so on. Other worlds keep phase 0, so every
                // twelfth frame steps.
                int phase = 0;
                bool shouldPlay = true;
                
                if (currentWorld == 1 || currentWorld == 4) {
                    if (currentFrame < 40) phase = 8;
                    else if (currentFrame > 70) phase = 2;
                    else shouldPlay = false;
                } else if (currentWorld == 3) {
                    if (currentFrame < 45) phase = 8;
                    else if (currentFrame > 120) phase = 1;
                    else shouldPlay = false;
                }

                if (shouldPlay && (currentFrame % 12) == phase) {
                    AudioManager.PlayAudioWithInfo(Sfx.EXIT_FOOTSTEP, currentWorld);
                }
            }
        }
        // Play the crawl sound during the exit crawl
        if (exitAnim.Visible && !hasPlayedCrawlSfx) {
            // The crawl sound fires once, on the first polled frame past 18.
            if (exitAnim.Frame > 18) {
                hasPlayedCrawlSfx = true;
                AudioManager.PlayAudio(Sfx.EXIT_CRAWL);
            }
        }
        
        if (shouldDelete) {
            deleteTime -= (float)delta;
            if (deleteTime < 0) {
                QueueFree();
            }
        }
    }

    /// <summary>
    /// Nothing happens after the bodyguard animates in; the exit waits for OnGoPressedForReal.
    /// </summary>
    public void AfterBodyguardAnimIn() {}
    public void OnGoPressedForReal() {
        ChangeSceneManager.StartExit();
        runAnimation.Show();
        runAnimation.Play();
    }
}
