/*
 * Collects brush stamps in three parallel lists (position, texture index, size), which must stay
 * equal in length, and draws them as tinted textures. AddBrushSpot adds two stamps per call,
 * ClearBrushSpots empties all three lists, and both queue a redraw.
 */
using Godot;
using System.Collections.Generic;

public partial class ScratchBrushDraw : Node2D
{
	[Export]
	private Texture2D[] brushTex;
	private List<Vector2> brushPosList = new List<Vector2>();
	private List<int> brushIndList = new List<int>();
	private List<float> brushSizeList = new List<float>();

	public void AddBrushSpot(Vector2 pos, float brushSize)
	{
		for (int i = 0; i < 2; i++)
		{
			float randX = GD.Randf() - 0.5f;
			float randY = GD.Randf() - 0.5f;
			// Shifting by half the size centres the stamp on pos, and the second stamp (i = 1)
			// gets twice the random jitter of the first.
			brushPosList.Add(pos + new Vector2(-brushSize / 2, -brushSize / 2) + new Vector2(randX, randY) * (0.35f * (i+1) * brushSize));
			brushIndList.Add(Utils.RandomInt(brushTex.Length));
			brushSizeList.Add(brushSize);
		}
		QueueRedraw();
	}

	public void ClearBrushSpots()
	{
		brushPosList.Clear();
		brushIndList.Clear();
		brushSizeList.Clear();
        QueueRedraw();
	}

    public override void _Draw()
    {
		Rect2 rect = new Rect2();
        for (int i = 0; i < brushPosList.Count; i++)
		{
			rect.Position = brushPosList[i];
			float size = brushSizeList[i];
			rect.Size = new Vector2(size, size);
			DrawTextureRect(brushTex[brushIndList[i]], rect, false,
				new Color(0.9f, 0.9f, 0.9f, 0.9f));
		}
    }

	internal bool requiresReset()
	{
		// More than 250 stamps means more than 125 AddBrushSpot calls since the last clear.
		return brushPosList.Count > 250;
	}
}
