/*
 * Shows the current bottle sprite. When the bottle is hit while resting, a glass bottle breaks
 * into falling triangle shards and the next bottle drops in. OnHit checks newBottleTimer before
 * acting. Shatter builds the shards and then calls RequestNewBottle, which advances the saved
 * bottle index and resets the timer. _Process uses that timer to animate the drop and fade-in.
 */
using Godot;

public partial class DartBottle : Node2D
{
	[Export] Texture2D[] bottleTexArray;
	[Export] Sprite2D bottle;
	[Export] Node2D shardContainer;
	const int POINT_COUNT = 16;
	
	/// <summary>
	/// Starting at the full duration means no drop animation plays on load, and OnHit accepts hits
	/// straight away.
	/// </summary>
	float newBottleTimer = NEW_BOTTLE_DURATION;
	Vector2 bottleGoalPosition;
	Vector2 bottleDropStartPosition;

	const float NEW_BOTTLE_DURATION = 1f;

	public override void _Ready()
	{
		bottleGoalPosition = bottle.Position;
		// The new bottle starts 50 pixels above its resting position and drops onto it.
		bottleDropStartPosition = bottleGoalPosition + new Vector2(0, -50);
		bottle.Texture = bottleTexArray[PlayerDataManager.GetBottle()];
	}
	public override void _Process(double delta)
	{
		if (newBottleTimer < NEW_BOTTLE_DURATION)
		{
            newBottleTimer += (float)delta;
			var value = newBottleTimer / NEW_BOTTLE_DURATION;
			// This is a cubic ease-in. At a timer of 0.5, value2 is 0.125, so the bottle has moved
			// 6.25 of its 50 pixels and is one-eighth opaque. Negative timer values clamp to 0,
			// which keeps the bottle hidden at its start point.
			var value2 = Utils.clamp(value * value * value, 0, 1);
			bottle.Position = bottleDropStartPosition + (bottleGoalPosition - bottleDropStartPosition) * value2;
			bottle.SelfModulate = new Color(1, 1, 1, value2);
		}
	}

	void RequestNewBottle()
	{
		PlayerDataManager.IncBottle();
		bottle.Texture = bottleTexArray[PlayerDataManager.GetBottle()];
		// The negative start gives 2 hidden seconds before the 1 second drop, and OnHit ignores
		// hits for all 3 seconds.
		newBottleTimer = -2;
	}
	public void Shatter()
	{
		float bottleTexWidth = bottle.Texture.GetWidth();
		float bottleTexHeight = bottle.Texture.GetHeight();
		var pts = new Vector2[POINT_COUNT + 4];
		// The four texture corners make the triangulation cover the whole bottle rectangle, while
		// the 16 random points decide the shard shapes.
		pts[0] = new Vector2(0, 0);
		pts[1] = new Vector2(0, bottleTexHeight);
		pts[2] = new Vector2(bottleTexWidth, 0);
		pts[3] = new Vector2(bottleTexWidth, bottleTexHeight);
		for (int i = 4; i < pts.Length; i++)
		{
			pts[i] = new Vector2(GD.Randf() * bottleTexWidth, GD.Randf() * bottleTexHeight);
		}
		var shards = Geometry2D.TriangulateDelaunay(pts);
		for (int i = 0; i < shards.Length; i += 3)
		{
			var newShard = new DartBottleShard();
			shardContainer.AddChild(newShard);
			var vertexArr = new Vector2[]{pts[shards[i]], pts[shards[i + 1]], pts[shards[i + 2]]};
			var centroid = new Vector2(0, 0);
			for (int j = 0; j < vertexArr.Length; j++)
			{
				centroid += vertexArr[j];
			}
			// Vertices are re-centred on the centroid so each shard rotates about its own middle.
			// TextureOffset maps the texture back to the same spot.
			centroid /= vertexArr.Length;
			for (int j = 0; j < vertexArr.Length; j++)
			{
				vertexArr[j] -= centroid;
			}
			newShard.Polygon = vertexArr;
			newShard.Texture = bottle.Texture;
			newShard.TextureOffset = centroid;
			newShard.Position = centroid;

			var relPos = newShard.Position - bottle.Texture.GetSize()/2;
			// Horizontal speed grows with distance from the texture centre, plus a rightward 48 to
			// 96. Vertical speed grows with distance too, plus an upward 30 to 60.
			newShard.SetVelocity(new Vector2(relPos.X * 3.2f + (GD.Randf() * 48f) + 48f, relPos.Y * 5f - (GD.Randf() * 30f) - 30f));
		}
        bottle.SelfModulate = new Color (1,1,1,0);
		RequestNewBottle();
	}

    internal void OnHit()
    {
		if(newBottleTimer < NEW_BOTTLE_DURATION){return;}
		// Only bottle indices below 3 shatter. Higher ones just unlock the metal-hit achievement.
		if(PlayerDataManager.GetBottle() < 3)
		{
			AudioManager.PlayAudio(Sfx.DARTS_BREAK_BOTTLE, 1f, 1f);
			Shatter();
			AchievementManager
				.UnlockAchievement(Achievement.BOTTLE_GLASS_BREAK);
		}
		else
		{
			AchievementManager
				.UnlockAchievement(Achievement.BOTTLE_METAL_HIT);

		}
    }
}
