/*
 * Backs the pool with bare RenderingServer canvas items under the parent that carry no draw
 * commands and are toggled by visibility; GetSpriteList hands their Rids out to callers.
 */
using System.Collections.Generic;
using Godot;

public class DrawImplRSEmpty : ObjectPoolDrawApi
{
    private readonly Rid parentCanvasItem;
	private readonly List<Rid> spriteArray;
	private readonly int defaultZ;

    public DrawImplRSEmpty(int startSize, Node2D parent, int defaultZ)
	{
        parentCanvasItem = parent.GetCanvasItem();
		this.defaultZ = defaultZ;
        spriteArray = new List<Rid>(startSize);
    }

	public List<Rid> GetSpriteList(){
		return spriteArray;
	}
    /// <summary>
    /// index must equal the list's count before the call, since Add appends and the item is then
    /// read back at index.
    /// </summary>
    public void NewInstance(int index)
    {
        spriteArray.Add(RenderingServer.CanvasItemCreate());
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

	/// <summary>
	/// There is nothing to redraw, as these items draw no texture.
	/// </summary>
	public void UpdateTexture(Texture2D texture)
	{
	}
}
