/*
 * Builds its pools on the first processed frame: one draw object and one growable ObjectPool per
 * array index, each starting at GetStartingSize and sharing the stride from GetDataStride. It then
 * registers with UpdateCoordinatorNode for OnUpdate and OnDraw calls, and unregisters on leaving
 * the tree.
 */
using Godot;

public abstract partial class ObjectPoolArrayNode<T> : Node, LoopListener where T : ObjectPoolDrawApi
{
    [Export] protected Node2D poolParent;
    protected T[] poolDrawArray;
    protected ObjectPool[] poolDataArray;
    protected int DATA_STRIDE;
    protected int unifiedDrawIndex;

    public abstract void OnUpdate(long frame, float[] input);
    public abstract void OnDraw(long frame, float percentage);
    public abstract T CreateObjectPoolDraw(int size, Node2D parent, int index);
    public abstract int GetStartingSize();
    public abstract int GetDataStride();
    public abstract int GetArrayCount();

    public override void _Ready()
    {
    }

    public override void _Process(double delta)
    {
        // The null check makes this setup run once; until it does, the arrays are null and no
        // callbacks arrive.
        if (poolDataArray == null)
        {
            var count = GetArrayCount();
            poolDrawArray = new T[count];
            poolDataArray = new ObjectPool[count];

            for (int i = 0; i < count; i++)
            {
                // Every array gets the same starting size; an ObjectPool grows past it one slot at
                // a time.
                var size = GetStartingSize();
                DATA_STRIDE = GetDataStride();

                poolDrawArray[i] = CreateObjectPoolDraw(size, poolParent, i);
                poolDataArray[i] = new ObjectPool(poolDrawArray[i], DATA_STRIDE, size);
            }

            UpdateCoordinatorNode.instance.AddListener(this);
        }
    }

    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }
}
