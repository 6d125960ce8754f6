/*
 * Draws the revealed elements of a scratch ticket. setupTextures must run first, because it
 * creates one position list per texture and takes the element size from the first texture.
 * ActivateElement then records a position under a texture index and requests a redraw. _Draw
 * paints every recorded position with its texture.
 */
using Godot;
using System;
using System.Collections.Generic;

//  aquest script draw the elements of the ticket collection
public partial class ScratchActiveElementsDraw : Node2D
{
	private int ELEMENT_WIDTH, ELEMENT_HEIGHT; // size of the elements in the collection

	private List<Vector2>[] activeElementByTexList = Array.Empty<List<Vector2>>();


	private Texture2D[] textureList;
	private bool isBlank = true;


	public void setupTextures(Texture2D[] textureList)
	{
		this.textureList = textureList;

		ELEMENT_WIDTH = textureList[0].GetWidth();
		ELEMENT_HEIGHT = textureList[0].GetHeight();

		activeElementByTexList = new List<Vector2>[textureList.Length];

		for (int i = 0; i < textureList.Length; i++)
			activeElementByTexList[i] = new();
	}

	public void ActivateElement(int texIndex, Vector2 pos)
	{
		isBlank = false;
		activeElementByTexList[texIndex].Add(pos);

		QueueRedraw();
	}

	public override void _Draw()
	{
		if (isBlank)
		{
			// Until any element has been activated, a 1x1 white rectangle is drawn at the origin.
			DrawRect(new Rect2(0, 0, 1, 1), new Color(1, 1, 1, 1));
		}

		Rect2 rect = new(0, 0, ELEMENT_WIDTH, ELEMENT_HEIGHT);

		for (int n = 0; n < activeElementByTexList.Length; n++)
		{
			List<Vector2> list = activeElementByTexList[n];
			for (int i = 0; i < list.Count; i++)
			{
				rect.Position = list[i];

				DrawTextureRect(textureList[n], rect, false);
			}
		}
	}
}
