/*
 * Builds its pools on the first processed frame: one draw object from CreateObjectPoolDraw and one
 * FixedObjectPool per array index. Each pool is sized by GetMaxSize(i), and all pools use the
 * float stride from GetDataStride. The node then registers with UpdateCoordinatorNode so it
 * receives OnUpdate and OnDraw, and it unregisters when it leaves the tree.
 */
using Godot;

public abstract partial class FixedObjectPoolArrayNode<T> : Node, LoopListener where T : DrawImplMultiMesh2D
{
    [Export] protected Node2D poolParent;
    protected T[] poolDrawArray;
    protected FixedObjectPool[] poolDataArray;
    protected int DATA_STRIDE;
    protected int unifiedDrawIndex;

    public abstract void OnUpdate(long frame, float[] input);
    public abstract void OnDraw(long frame, float percentage);
    public abstract T CreateObjectPoolDraw(int size, Node2D parent, int index);
    public abstract int GetMaxSize(int index);
    public abstract int GetDataStride();
    public abstract int GetArrayCount();

    public override void _Ready()
    {
    }

    public override void _Process(double delta)
    {
        // poolDataArray stays null until this block fills it, so setup and registration happen
        // once; before that first frame both arrays are null.
        if (poolDataArray == null)
        {
            var count = GetArrayCount();
            poolDrawArray = new T[count];
            poolDataArray = new FixedObjectPool[count];

            for (int i = 0; i < count; i++)
            {
                var size = GetMaxSize(i);
                DATA_STRIDE = GetDataStride();

                poolDrawArray[i] = CreateObjectPoolDraw(size, poolParent, i);
                poolDataArray[i] = new FixedObjectPool(poolDrawArray[i], DATA_STRIDE, size);
            }

            UpdateCoordinatorNode.instance.AddListener(this);
        }
    }

    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }
}
