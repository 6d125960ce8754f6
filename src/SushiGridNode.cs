/*
 * Draws one grid cell: an optional board texture, an optional sushi sprite with its tier number,
 * and a scale-in animation for the sushi. SetBoard and SetSushi hide their parts for negative
 * types, and SetSushi starts the animation that _Process then advances each frame until it ends.
 * The moving marks dim parts to half alpha, and ClearMarks restores them.
 */
using Godot;
using Godot.Collections;

public partial class SushiGridNode : Control
{
    [Export]
    public Sprite2D sushiDisplay;

    [Export]
    public TextureRect boardDisplay;

    [Export]
    private SpriteNumberControlNode sushiTierDisplay;

    /// <summary>
    /// Per-animation tables indexed by animType: duration in seconds, starting scale, and bounce
    /// strength passed to the easing call.
    /// </summary>
    static float[] ANIM_DURATIONS = new float[] { .8f, 1.2f };
    static float[] START_SCALES = new float[] { .7f, 0f };
    static float[] BOUNCE = new float[] { 1.6f, 2.8f };

    public int sushiType = -1;
    public int boardType = -1;

    float animTimer;
    int animType = -1;

    public override void _Process(double delta)
    {
        if (animType >= 0)
        {
            animTimer += (float)delta;
            // The start delay makes the timer negative, so progress stays below zero until the
            // delay has passed; for example, type 1 with a 0.5 s delay reaches progress 1 after
            // 1.7 s.
            float progress = animTimer / ANIM_DURATIONS[animType];

            // Copy the index first, because finishing clears animType but this last frame still
            // reads the tables.
            int anim = animType;
            if (progress > 1f)
            {
                progress = 1f;
                animType = -1;
            }

            float scale = Utils.easeInBounce(START_SCALES[anim], 1f, progress, BOUNCE[anim]);

            if (anim > 0)
            {
                // Extra damping for type 1 that leaves a scale of 1 unchanged; for example, 0.5
                // becomes 0.5 × 0.875 = 0.4375.
                scale *= (scale + 3f) / 4f;
            }


            sushiDisplay.Scale = new Vector2(scale, scale);
        }
    }

    public void SetBoard(int    boardType, Texture2D texture2D)
    {
        this.boardType = boardType;
        if (boardType < 0)
        {
            boardDisplay.Hide();
            return;
        }

        boardDisplay.Show();

        boardDisplay.Texture = texture2D;
    }

    public void SetSushi(int sushiType, Texture2D sushiTex, int animType, float delay, bool showTier)
    {
        this.sushiType = sushiType;
        if (sushiType < 0)
        {
            sushiDisplay.Hide();
            sushiTierDisplay.Hide();
            return;
        }

        sushiDisplay.Show();
        sushiTierDisplay.Visible = showTier;

        sushiDisplay.Texture = sushiTex;

        // The tier label is one-based; for example, sushiType 10 shows "11" in font 31.
        int fontIndex = 30 + SushiUtils.GetFontIndexOffset(sushiType);
        sushiTierDisplay.UpdateValue((sushiType + 1) + "", fontIndex);

        this.animType = animType;
        if (animType >= 0)
        {
            animTimer = -delay;

            float scale = START_SCALES[animType];
            sushiDisplay.Scale = new Vector2(scale, scale);
        }
    }

    public int GetFontIndex()
    {
        return sushiTierDisplay.fontIndex;
    }

    public void SushiMarkMoving()
    {
        sushiDisplay.SelfModulate = Utils.HALF_ALPHA_COLOR;
        sushiTierDisplay.Modulate = Utils.HALF_ALPHA_COLOR;
    }

    public void BoardMarkMoving()
    {
        boardDisplay.SelfModulate = Utils.HALF_ALPHA_COLOR;
    }

    public void ClearMarks()
    {
        boardDisplay.SelfModulate = Utils.DEFAULT_COLOR;
        sushiDisplay.SelfModulate = Utils.DEFAULT_COLOR;
        sushiTierDisplay.Modulate = Utils.DEFAULT_COLOR;
    }

    internal void ToggleShowTier(bool showTier)
    {
        // Keeps the tier hidden on empty cells even when tiers are switched on.
        sushiTierDisplay.Visible = sushiType >= 0 && showTier;
    }
}
