/*
 * Backs the pool with one RenderingServer canvas item per object, parented to the given node and
 * toggled by visibility. Each item draws the whole texture as a rectangle centred on its origin.
 * NewInstance creates items on demand and nothing here frees them, and UpdateTexture redraws every
 * one of them.
 */
using System;
using System.Collections.Generic;
using Godot;

public class DrawImplRenderingServer : ObjectPoolDrawApi
{
	private Rid tex2dId;
    private readonly Rid parentCanvasItem;
	private readonly List<Rid> spriteArray;

	private readonly int texWidth;
	private readonly int texHeight;
	private readonly int defaultZ;

    public DrawImplRenderingServer(int startSize, Node2D parent, Texture2D tex2d, int defaultZ = 0)
	{
		texWidth = tex2d.GetWidth();
		texHeight = tex2d.GetHeight();
		tex2dId = tex2d.GetRid();
		this.defaultZ = defaultZ;
        parentCanvasItem = parent.GetCanvasItem();
        spriteArray = new List<Rid>(startSize);
    }

	public List<Rid> GetSpriteList(){
		return spriteArray;
	}
    public void NewInstance(int index)
    {
        spriteArray.Add(RenderingServer.CanvasItemCreate());
        // texWidth / 2 is integer division before Floor, so for a 15-pixel-wide texture the rect
        // spans x from -7 to 8.
        RenderingServer.CanvasItemAddTextureRect(spriteArray[index], new Rect2(-MathF.Floor(texWidth / 2), -MathF.Floor(texHeight / 2), texWidth, texHeight), tex2dId);
        RenderingServer.CanvasItemSetParent(spriteArray[index], parentCanvasItem);
        RenderingServer.CanvasItemSetDefaultTextureFilter(spriteArray[index], RenderingServer.CanvasItemTextureFilter.Nearest);
        RenderingServer.CanvasItemSetZIndex(spriteArray[index], defaultZ);
    }
	public void ActivateInstance(int newIndex)
	{
        RenderingServer.CanvasItemSetVisible(spriteArray[newIndex], true);
	}
	public void DeactivateInstance(int deleteIndex, int lastIndex)
	{
        RenderingServer.CanvasItemSetVisible(spriteArray[deleteIndex], false);
		// Swap-remove: the hidden item moves to lastIndex.
		if(deleteIndex != lastIndex)
		{
			(spriteArray[lastIndex], spriteArray[deleteIndex]) = (spriteArray[deleteIndex], spriteArray[lastIndex]);
		}
	}
	public void HideAll(int count)
	{
		for(int i = count - 1; i >= 0; i--)
		{
            RenderingServer.CanvasItemSetVisible(spriteArray[i], false);
		}
	}

	public void UpdateTexture(Texture2D texture)
	{
		tex2dId = texture.GetRid();
		// Every item, hidden or not, is cleared and redrawn, and the rect keeps the size of the
		// constructor's texture.
		for(int i = 0; i < spriteArray.Count; i++)
		{
            RenderingServer.CanvasItemClear(spriteArray[i]);
            RenderingServer.CanvasItemAddTextureRect(spriteArray[i], new Rect2(-MathF.Floor(texWidth / 2), -MathF.Floor(texHeight / 2), texWidth, texHeight), tex2dId);
		}
	}
}
