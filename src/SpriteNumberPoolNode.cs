/*
 * Shows pooled numbers that rise and fade out. CreateInstance stores position and start frame as
 * three floats, draws the glyphs into the pooled canvas item at the same index and places it.
 * OnUpdate deletes instances older than durationFrames, and OnDraw fades and moves the rest each
 * frame.
 */
using Godot;
using System.Collections.Generic;
using System.Linq;

public partial class SpriteNumberPoolNode : ObjectPoolNode<DrawImplRSEmpty>
{
	[Export] protected int fontIndex;

	[Export] protected int zIndex = 10;

	[Export] protected int durationFrames = 32;
	[Export] protected int spacing = 2;

	[Export] protected float moveSpeedY = -0.1f;

	private int drawIndex;
	protected int unifiedDrawIndex;

	public override DrawImplRSEmpty CreateObjectPoolDraw(int size, Node2D parent)
	{
		return new DrawImplRSEmpty(size, parent, zIndex);
	}
	public override int GetStartingSize()
	{
		return 10;
	}
	public override int GetDataStride()
	{
		return 3;
	}

	public void CreateInstance(Vector2 pos, long frame, List<int> charIndexList)
	{
		int index = poolData.CreateInstance(new float[] {
			pos.X, // X
			pos.Y, // Y
			(float)frame // Start frame
			});

		Rid rid = poolDraw.GetSpriteList()[index];

		RenderingServer.CanvasItemClear(rid);

		SpriteNumberManager.FontRenderData renderData = SpriteNumberManager.ProcessIndexArray(fontIndex, charIndexList, spacing);

		for (int i = 0; i < charIndexList.Count; i++)
		{
			// Glyphs are centred horizontally on pos, with their top edge at pos's y.
			RenderingServer.CanvasItemAddTextureRectRegion(
				rid,
				new Rect2(-renderData.totalWidth / 2.0f + renderData.o[i], 0, renderData.w[i], renderData.h),
				renderData.font.GetRid(),
				new Rect2(renderData.x[i], 0, renderData.w[i], renderData.h));
		}

		// Each new instance gets the next draw index, wrapping to 0 once it passes 10000.
		RenderingServer.CanvasItemSetDrawIndex(rid, unifiedDrawIndex++);
		if (unifiedDrawIndex > 10000) unifiedDrawIndex = 0;

		Transform2D transform = new Transform2D(0, pos);
		RenderingServer.CanvasItemSetTransform(rid, transform);
	}

	public override void OnUpdate(long frame, int count, List<float> dataArray)
	{
		// Walks from the end, so a deletion at i leaves the lower indexes still to be checked in
		// place.
		for (int i = count - 1; i >= 0; i--)
		{
			if (frame - dataArray[DATA_STRIDE * i + 2] > durationFrames)
				poolData.DeleteInstance(i);
		}
	}
	public override void OnDraw(long frame, float percentage, int count, List<float> dataArray)
	{
		var spriteList = poolDraw.GetSpriteList();

		for (int i = 0; i < count; i++)
		{
			// Elapsed frames plus the fraction toward the next frame, so motion stays smooth
			// between updates.
			float animFrame = frame - dataArray[DATA_STRIDE * i + 2] + percentage;

			// Alpha stays 1 for the first half of durationFrames, then falls linearly: with 32
			// frames it is 0.5 at frame 24 and 0 at 32.
			RenderingServer.CanvasItemSetModulate(spriteList[i],
				new Color(1.0f, 1.0f, 1.0f, Mathf.Max(0.0f, Mathf.Min(1.0f, 2 - 2 * animFrame / durationFrames))));

			// With the default -0.1, the number moves up 3.2 pixels over 32 frames.
			Transform2D transform = new Transform2D(0,
				new Vector2(dataArray[DATA_STRIDE * i], dataArray[DATA_STRIDE * i + 1] + moveSpeedY * animFrame));
			
			RenderingServer.CanvasItemSetTransform(spriteList[i], transform);
		}
	}
}
