/*
 * An enemy sprite that wanders sideways: whenever an animation finishes or a walk runs out, it
 * randomly either idles or walks for a fixed time, sometimes turning around. Facing is eased by
 * sliding the X scale through zero, and enough damage stops it and reports it to the manager.
 */
using Godot;

public partial class EndEnemy : AnimatedSprite2D
{
    private const float FLIP_DURATION = 0.24f;
    private const float MIN_MOVE = 2.8f, MOVE_SPEED = 70;
    private const float CLICK_DIST2 = 40*40;

    public float moveTime, flipTime;
    public bool flipped, end;
    /// <summary>
    /// Starting X scale, captured in _Ready; flipping eases between it and its negative.
    /// </summary>
    private float DEFAULT_SCALE;

    private int hp = 20;
    
    [Export] private EndManager endManager;
    
    public override void _Ready()
    {
        DEFAULT_SCALE = Scale.X;
        AnimationFinished += MyAnimationFinished;
        MyAnimationFinished();
        endManager.enemyList.Add(this);
    }

    public override void _Process(double delta)
    {
        if(end) return; // don't do anything if end

        // change flip if reach bound
        if(Position.X < EndConfig.LeftBound) flipped = false;
        if(Position.X > EndConfig.RightBound) flipped = true;

        // animate flipping
        float delta2 = (float) delta;
        // flipTime runs from 0 (unflipped) to 1 (mirrored); at 60 fps each frame moves it about
        // 0.07.
        if(flipped) flipTime += delta2/FLIP_DURATION;
        else flipTime -= delta2/FLIP_DURATION;

        flipTime = Utils.clamp(flipTime, 0f, 1f);
        Scale = new Vector2(
            Utils.smoothstep(DEFAULT_SCALE, -DEFAULT_SCALE, flipTime), DEFAULT_SCALE);
        
        // do while waiting
        if(moveTime > 0)
        {
            // do move    
            moveTime -= (float) delta;
            // At 70 units per second, a 2.8 s walk covers 196 units, leftward when flipped.
            Position += new Vector2((float) delta * MOVE_SPEED * (flipped ? -1 : 1), 0);
            
            // check stop move
            if(moveTime <= 0) MyAnimationFinished();
        }
    }

    public void TakeDamage(int dmg)
    {
        AudioManager.PlayAudio(Sfx.END_ENEMY_HIT);
        hp -= dmg;
        // Once end is set, movement, clicks and animation callbacks all stop acting on this enemy.
        if(hp <= 0)
        {
            end = true;
            Play("end");
            endManager.EnemyDestroyed(this);
            AudioManager.PlayAudio(Sfx.END_ENEMY_DESTROY);
        }
    }

    public bool CheckClick(Vector2 clickPosition)
    {
        if(end) return false;
        // Hit area is a 40-unit circle centred 10 units below the position, compared squared.
        return clickPosition.DistanceSquaredTo(Position + new Vector2(0, 10)) < CLICK_DIST2;
    }

    void MyAnimationFinished()
    {
        if(end) return;

        if(GD.Randf() < 0.5)
        {
            // wait
            moveTime = 0;
            Play("default");
        }
        else
        {
            // move
            moveTime = MIN_MOVE;
            if(GD.Randf() < 0.5) flipped = !flipped;
            Play("walk");
        }
    }
}
