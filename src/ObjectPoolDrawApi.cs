/*
 * Draw-side callbacks for an object pool, addressed by integer slot, plus hide-all and texture
 * swap.
 */
using Godot;

public interface ObjectPoolDrawApi {
	void NewInstance(int index);
	void ActivateInstance(int newIndex);
	void DeactivateInstance(int deleteIndex, int lastIndex);
	
	void HideAll(int count);
	
	void UpdateTexture(Texture2D texture);
}
