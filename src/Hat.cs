/*
 * Shows a hat on the player only in New Game Plus, picking its cell of a sprite sheet from the New
 * Game Plus level. Each frame it repositions itself against its parent player animation, nudging
 * sideways for the dart animations.
 */
using Godot;


public partial class Hat: Godot.Sprite2D {
    private const int MAX_HAT = 5;
    private int hatId = -1;
    private AnimatedSprite2D playerAnim;
    private int initialHatId;
    public override void _Ready() {
        var ngPlus = PlayerDataManager.GetNewGamePlus();
        if (ngPlus <= 0) {
            this.Visible = false;
            this.QueueFree();
            return;
        }
        this.Visible = true;
        // The level becomes the hat index, capped at MAX_HAT, e.g. level 7 gives hat 5.
        initialHatId = Utils.clampI((int)ngPlus, 0, MAX_HAT);
        // The hat must be a direct child of the player's AnimatedSprite2D.
        playerAnim = GetParent<AnimatedSprite2D>();
        maybeUpdateHatId(initialHatId);
    }
    public void maybeUpdateHatId(int newHatId) {
        // hatId starts at -1, so the first call always sets the region.
        if (newHatId == this.hatId) {return;}

        this.hatId = newHatId;
        this.RegionRect = GetHatRegionRect(this.hatId);
    }

    public override void _Process(double delta) {
        float horizontal_offset = 0;
        float vertical_offset = 0;

        var playerCurrentFrame = this.playerAnim.Frame;

        if (this.playerAnim.Animation.ToString() == "dartA") {
            if (playerCurrentFrame == 1 || playerCurrentFrame == 2) {
                horizontal_offset = 2;
            } else {
                horizontal_offset = 1;
            }
        } else if (this.playerAnim.Animation.ToString() == "dartB") {
            if (playerCurrentFrame == 2) {
                horizontal_offset = 0;
            } else {
                horizontal_offset = 1;
            }
        } else if (this.playerAnim.Animation.ToString() == "dart_aim") {
            horizontal_offset = 1;
        }

        // Base offset is (-15, -25); only the horizontal part varies, by 0 to 2 pixels.
        this.Position = new Vector2(horizontal_offset-15, vertical_offset-25);
    }
    
    /// <summary>
    /// Hats are 30 by 32 cells laid left to right, e.g. hat 2 starts at x 60.
    /// </summary>
    public static Rect2 GetHatRegionRect(int hatId) {
        return new Rect2(hatId*30, 0, 30, 32);
    }
}
