/*
 * Draws a string as a row of Sprite2D nodes, each showing one glyph region of a font texture.
 * SpriteNumberManager converts the text to glyph indices and then to offsets and widths.
 * UpdateValue resizes the control to fit, reuses or adds sprites and hides leftovers. The control
 * does nothing in the editor.
 */
using Godot;
using System.Collections.Generic;

[Tool]
public partial class SpriteNumberControlNode : Control
{
    [Export]
    public int fontIndex;
    [Export]
    public float spacing = 2.0f;
    [Export]
    public float yOffset;
    [Export]
    public string initialText;

    public List<Sprite2D> rectNodes = new List<Sprite2D>();
    string currentString;

    public override void _Ready()
    {
        // Skipping in the editor prevents glyph sprites from being created in the edited scene.
        if (Engine.IsEditorHint())
        {
            return;
        }
        if (initialText != null && initialText.Length > 0)
        {
            UpdateValue(initialText, -1);
        }
    }
    
    public void UpdateValue(string newValue, int overrideFontIndex = -1)
    {
        // A changed font forces a redraw even if the text is unchanged; otherwise an identical
        // string returns early.
        if (overrideFontIndex >= 0 && overrideFontIndex != fontIndex)
        {
            // do an update even if the string is the same
            this.fontIndex = overrideFontIndex;
            for (int i=0; i<rectNodes.Count; i++)
            {
                rectNodes[i].Texture = SpriteNumberManager.sFontTexArray[this.fontIndex];
            }
        }
        else if (newValue == currentString)
        {
            return;
        }
        currentString = newValue;
        List<int> indexArray = SpriteNumberManager.StringToIndexArray(newValue);
        SpriteNumberManager.FontRenderData renderData = SpriteNumberManager.ProcessIndexArray(
            fontIndex, indexArray, spacing);
        Vector2 size = new Vector2(renderData.totalWidth, renderData.h);
        // Both sizes are updated together so container layout follows the text's width.
        if (!size.IsEqualApprox(this.CustomMinimumSize) || !size.IsEqualApprox(this.Size))
        {
            this.CustomMinimumSize = size;
            this.Size = size;
        }

        int activeNodes = indexArray.Count;
        // New sprites take the current font texture, while existing ones are only retextured by a
        // font override.
        for (int i=rectNodes.Count; i<activeNodes; i++)
        {
            Sprite2D sprite = new Sprite2D();
            sprite.RegionEnabled = true;
            sprite.Centered = false;
            sprite.TextureFilter = TextureFilterEnum.Nearest;
            this.AddChild(sprite);
            rectNodes.Add(sprite);

            sprite.Texture = renderData.font;
        }
        // Extra sprites are hidden rather than freed so longer strings can reuse them later.
        for (int i=activeNodes; i<rectNodes.Count; i++)
        {
            rectNodes[i].Visible = false;
        }

        for (int i=0; i<activeNodes; i++)
        {
            rectNodes[i].Visible = true;
            // Each glyph region is a full-height slice of the font at x[i], placed at horizontal
            // offset o[i].
            rectNodes[i].RegionRect = new Rect2(
                renderData.x[i], 0,
                renderData.w[i], renderData.h
            );
            rectNodes[i].Position = new Vector2(renderData.o[i], yOffset);
        }
    }
}
