/*
 * Draws every pooled object as one instance of a single MultiMesh, attached with one texture to a
 * RenderingServer canvas item under the parent node. All maxCapacity instances exist from the
 * constructor on, and only the first VisibleInstanceCount of them are drawn, so that number tracks
 * the pool's count. ActivateInstance raises it by one, ReduceAndCompact sets it after moving kept
 * transforms to the front, and HideAll zeroes it.
 */
using Godot;
using System.Collections.Generic;

public class DrawImplMultiMesh2D : ObjectPoolDrawApi
{
	private Rid tex2dId;
	private readonly Rid parentCanvasItem;
    private MultiMesh multiMesh;
    private Rid multiMeshSprite;

    private readonly int texWidth;
    private readonly int texHeight;
	private readonly int defaultZ;

    public DrawImplMultiMesh2D(int maxCapacity, Node2D parent, Texture2D tex2d, int defaultZ)
	{
		texWidth = tex2d.GetWidth();
		texHeight = tex2d.GetHeight();
		tex2dId = tex2d.GetRid();
		this.defaultZ = defaultZ;
        parentCanvasItem = parent.GetCanvasItem();

		multiMesh = new MultiMesh();
		multiMesh.TransformFormat = MultiMesh.TransformFormatEnum.Transform2D;
		multiMesh.InstanceCount = maxCapacity;
		multiMesh.VisibleInstanceCount = 0;
		// Culling uses these fixed 960 by 540 bounds instead of bounds computed from the
		// instances.
		multiMesh.CustomAabb = new Aabb(0.0f, 0.0f, 0.0f, 960.0f, 540.0f, 1.0f);
        var qm = new QuadMesh();
        // The negative height mirrors the quad on Y.
        qm.Size = new Vector2(texWidth, -texHeight);
        multiMesh.Mesh = qm;
        multiMeshSprite = RenderingServer.CanvasItemCreate();
        RenderingServer.CanvasItemAddMultimesh(multiMeshSprite, multiMesh.GetRid(), tex2dId);
        RenderingServer.CanvasItemSetParent(multiMeshSprite, parentCanvasItem);
        RenderingServer.CanvasItemSetZIndex(multiMeshSprite, defaultZ);
        RenderingServer.CanvasItemSetDefaultTextureFilter(multiMeshSprite, RenderingServer.CanvasItemTextureFilter.Nearest);
	}
    public void NewInstance(int index)
    {

    }

    public MultiMesh GetMultiMesh(){
        return multiMesh;
    }

	public void ReduceAndCompact(List<int> keepList)
	{
		// The pool builds keepList in ascending order, so i never exceeds keepList[i], and copying
		// forward never overwrites a transform still to be read.
		for(int i = 0; i < keepList.Count; i++)
		{
			Transform2D transform = multiMesh.GetInstanceTransform2D(keepList[i]);
			multiMesh.SetInstanceTransform2D(i, transform);
		}

		multiMesh.VisibleInstanceCount = keepList.Count;
	}
    public void ActivateInstance(int newIndex)
    {
        multiMesh.VisibleInstanceCount += 1;
    }

    public void DeactivateInstance(int deleteIndex, int lastIndex)
    {
        // Zero basis vectors collapse the instance, and the origin moves it to (-200, -200); the
        // visible count is left unchanged.
        multiMesh.SetInstanceTransform2D(deleteIndex, new Transform2D(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), new Vector2(-200.0f, -200.0f)));
    }


    public void HideAll(int count)
    {
        multiMesh.VisibleInstanceCount = 0;
    }

    public void UpdateTexture(Texture2D texture)
    {
        tex2dId = texture.GetRid();
        // Clearing first removes the old multimesh command, so only the one with the new texture
        // is drawn.
        RenderingServer.CanvasItemClear(multiMeshSprite);
        RenderingServer.CanvasItemAddMultimesh(multiMeshSprite, multiMesh.GetRid(), tex2dId);
    }
}
