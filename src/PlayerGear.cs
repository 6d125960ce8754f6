/*
 * Base for player gear nodes: holds an externally set active flag, and its Reset plays the default
 * clip.
 */
using Godot;

public partial class PlayerGear : Node2D
{
    [Export] private AnimatedSprite2D playerAnim = default;
    protected bool isActive;

    public void setActiveStatus(bool isActive)
    {
        this.isActive = isActive;
    }

    public virtual void Reset()
    {
        playerAnim.Play("default");
    }
}
