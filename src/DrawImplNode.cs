/*
 * Backs the pool with instantiated scene nodes added as children of the parent and toggled with
 * Show and Hide.
 */
using Godot;
using System.Collections.Generic;

public class DrawImplNode : ObjectPoolDrawApi
{
	private PackedScene packedScene;
    private readonly Node2D parent;
	private readonly List<CanvasItem> spriteArray;

	public DrawImplNode(int startSize, Node2D parent, PackedScene packedScene)
	{
		this.packedScene = packedScene;
		this.parent = parent; 
		spriteArray = new List<CanvasItem>(startSize);
	}

	public List<CanvasItem> GetSpriteList(){
		return spriteArray;
	}
	/// <summary>
	/// Add appends, so the index argument goes unused and the new sprite lands at the end of the
	/// list.
	/// </summary>
	public void NewInstance(int index)
	{
        CanvasItem sprite = packedScene.Instantiate<CanvasItem>();
        parent.AddChild(sprite);
		spriteArray.Add(sprite);
	}
	public void ActivateInstance(int newIndex)
	{
		spriteArray[newIndex].Show();
	}
	public void DeactivateInstance(int deleteIndex, int lastIndex)
	{
		spriteArray[deleteIndex].Hide();
		// Swaps the hidden sprite with the one at lastIndex, as in a swap-remove, so the hidden
		// sprite ends up at lastIndex.
		if(deleteIndex != lastIndex)
		{
			(spriteArray[lastIndex],spriteArray[deleteIndex]) = (spriteArray[deleteIndex],spriteArray[lastIndex]);
		}
	}
	public void HideAll(int count)
	{
		for(int i = count - 1; i >= 0; i--)
		{
			spriteArray[i].Hide();
		}
	}

	public void UpdateTexture(Texture2D texture)
	{
	}
}
