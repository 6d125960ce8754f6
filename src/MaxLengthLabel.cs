/*
 * Keeps a label's translated text within maxWidth, either by squeezing its horizontal scale or by
 * lowering a font size override, and checks again whenever the translation changes.
 */
using Godot;
using System;

public partial class MaxLengthLabel : Label
{
	[Export]
	private bool useScale;
	[Export]
	private bool hasNewline;
	[Export]
	private float maxWidth = 100;

	private bool fontSizeOverriden;

	public override void _Ready()
	{
		CheckSize();
	}
	public void CheckSize()
	{
		// Dropping the earlier override makes the measurement start from the theme's size rather
		// than from an already shrunk one.
		if(fontSizeOverriden)
		{
			RemoveThemeFontSizeOverride("font_size");
			fontSizeOverriden = false;
		}

		int fontSize = GetThemeFontSize("font_size");
		string text = TranslationServer.Translate(Text);
		if(hasNewline)
		{
			// Only the line with the most characters is measured, and on a tie the earlier line is
			// kept.
			string[] splitText = text.Split("\n");
			text = "";
			for(int i = 0; i < splitText.Length; i++)
			{
				if(splitText[i].Length > text.Length)
				{
					text = splitText[i];
				}
			}
		}
		Vector2 size = GetThemeFont("font").GetStringSize(text, HorizontalAlignment.Left, -1.0f, fontSize);
		if(useScale)
		{
			if(size.X > maxWidth)
			{
				// Only X is scaled: a 150-pixel text with maxWidth 100 gets a scale of about
				// 0.667.
				Scale = new Vector2(maxWidth/size.X, 1);
			}
			else
			{
				Scale = new Vector2(1, 1);
			}
		}
		else
		{
			if(size.X > maxWidth)
			{
				int newFontSize = fontSize;
				// Steps down one point at a time until the text fits or the size reaches 1; an
				// empty text measures zero and skips this loop.
				while(size.X > maxWidth && newFontSize > 1)
				{
					newFontSize -= 1;
					size = GetThemeFont("font").GetStringSize(text, HorizontalAlignment.Left, -1.0f, newFontSize);
				}
				AddThemeFontSizeOverride("font_size", newFontSize);
				fontSizeOverriden = true;
			}
		}
	}
	public override void _Notification(int what)
	{
		if(what == NotificationTranslationChanged)
		{
			CheckSize();
		}
	}
	public void ForceCheck()
	{
		CheckSize();
	}
}
