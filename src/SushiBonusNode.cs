/*
 * Shows one sushi slot: an icon, plus a level label and number that appear only once both
 * SetUnlocked and ShowLevels have been called, in either order. Connect and Disconnect restart a
 * half-second ease in _Process that scales the icon from its current size to 1.25 or back to 1.
 */
using System;
using Godot;

public partial class SushiBonusNode : Godot.Control
{
	/// <summary>
	/// Starting at DURATION keeps _Process idle until Connect or Disconnect sets it back to zero.
	/// </summary>
	float animTime = DURATION;
	float startSize = 1;
	float targetSize = 1;
	const float DURATION = .5f;

    [Export] private Sprite2D iconDisplay;
    [Export] private TextureRect lvlTxtDisplay;
    [Export] private SpriteNumberControlNode lvlValDisplay;
    [Export] private TextureRect perfecto;

	int index;
	bool unlocked, levelsShown;

	public override void _Process(double delta)
	{
		if(animTime < DURATION)
		{
			animTime += (float)delta;
			float t = animTime / DURATION;
			
			float newScale = Utils.easeOutQuad(startSize,targetSize, t);
			iconDisplay.Scale = new Vector2(newScale,newScale);
		}
	}

    public void Setup(int index, Texture2D[] sushiTex)
    {
		perfecto.Visible = false;
		this.index = index;
		// An index past the end of the array falls back to the last texture.
		iconDisplay.Texture = index < sushiTex.Length ? sushiTex[index] : sushiTex[^1];
		lvlTxtDisplay.Hide();
		lvlValDisplay.Hide();
        iconDisplay.Hide();
    }

    public void MarkPerfecto()
    {
		perfecto.Visible = true;
    }

    internal void SetSushiLevel(long level)
    {
		// The level plus one, capped at 100, gives one offset that picks both the label texture
		// and the digit font, 30 plus the offset.
		int fontOffset = SushiUtils.GetFontIndexOffset((int)Math.Min(100,level+1));
		lvlTxtDisplay.Texture = SushiShared.instance.levelIcons[fontOffset];
		lvlValDisplay.UpdateValue(level+"", 30+fontOffset);
    }

    internal void ShowLevels()
    {
		levelsShown = true;
		if(unlocked)
		{
			lvlTxtDisplay.Show();
			lvlValDisplay.Show();
        }
    }

	public void SetUnlocked()
	{
		unlocked = true;
		iconDisplay.Show();
		if(levelsShown)
		{
			lvlTxtDisplay.Show();
			lvlValDisplay.Show();
        }
    }

    internal void Connect()
    {
		startSize = iconDisplay.Scale.X;
		targetSize = 1.25f;
		animTime = 0;
    }


    internal void Disconnect()
    {
		startSize = iconDisplay.Scale.X;
		targetSize = 1;
		animTime = 0;
    }
}
