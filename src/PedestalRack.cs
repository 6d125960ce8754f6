/*
 * Shows pedestals, each with a texture and power multiplier picked by its type.
 */
using Godot;

public partial class PedestalRack : Node2D
{
    private int[] POWER_LEVELS = {1, 2, 3, 4, 5};

    [Export] private Texture2D[] pedestalTextures;
    [Export] private DraggableItemContainer[] pedestalObjectList;
    [Export] private Sprite2D[] pedestalDisplayList;

    public void Init()
    {
        for (int i = 0; i < pedestalObjectList.Length; i++)
        {
            pedestalObjectList[i].Hide();
            // Every pedestal starts hidden and waits for ActivatePedestal.
            pedestalObjectList[i].Init();
        }
    }

    public void ActivatePedestal(int localIndex, int type)
    {
        pedestalDisplayList[localIndex].Texture = pedestalTextures[type];
        // Type indexes both arrays, so type 0 gives a multiplier of 1 and type 4 gives 5.
        pedestalObjectList[localIndex].podiumPowerMulti = POWER_LEVELS[type];
        pedestalObjectList[localIndex].Show();
    }
}
