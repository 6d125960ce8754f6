/*
 * Gives a button a press reaction: each press can advance a one-time tutorial counter, restarts a
 * squash-and-stretch bounce on the pivot, spawns a heart scene beside it and plays a sound.
 * _Process then drives the bounce until its normalised time reaches 1.
 */
using Godot;

public partial class ClickableHelper : Node2D
{
	[Export] private Sfx pressSound;
	[Export] private float BOUNCE_DURATION = 1f;
	/// <summary>
	/// Defaults to the ___LENGTH sentinel, which OnPress treats as having no tutorial counter to
	/// update.
	/// </summary>
	[Export] private TutorialCounter TUTORIAL_COUNTER = TutorialCounter.___LENGTH;
	[Export] private BaseButton button;
	[Export] private Node2D pivot;
	[Export] private PackedScene heartToLaunchScene;
	[Export] private Vector2 heartStartOffset;
	private float timer;
	private bool animating;
	private float speed = 1f;


	public override void _Ready()
	{
		button.Pressed += OnPress;
	}

	public void OnPress()
	{
		// ONE TIME
		if ((int)TUTORIAL_COUNTER < (int)TutorialCounter.___LENGTH)
			PlayerDataManager.UpdateTutCounter(TUTORIAL_COUNTER,1);

		// trigger heart animation
		animating = true;
		timer = 0f;
		speed = 1f;
		if (heartToLaunchScene != null)
		{
			var heart = heartToLaunchScene.Instantiate<HelperHeart>();
			heart.Setup(
				pivot.Position + heartStartOffset,
				pivot.Position.Y - 5f 
			);
			// The heart is added under the pivot's parent, so it shares the space that
			// pivot.Position is measured in and is not scaled by the bounce.
			pivot.GetParent().AddChild(heart);
		}

		// call sfx manager
		AudioManager.PlayAudio(pressSound);
	}

	public void CustomBounce(float speed)
	{
		animating = true;
		timer = 0f;
		this.speed = speed;
	}

	public override void _Process(double delta)
	{
		if (animating)
		{
			// speed stretches time: with BOUNCE_DURATION 1 and speed 2, tick reaches 1 after 0.5
			// s.
			timer += (float)delta*speed;
			float tick = timer / BOUNCE_DURATION;
			if (tick > 1f)
			{
				tick = 1f;
				animating = false;
			}

			float scaleX = Utils.easeInBounce(1.28f, 1f, tick, 2.8f);
			float scaleY = Utils.easeInBounce(0.8f, 1f, tick, 2.8f);
			pivot.Scale = new Vector2(scaleX, scaleY);
		}
	}
}
