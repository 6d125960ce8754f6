using Godot;
using System.Collections.Generic;

// inherit from this class to create a specific object pool node. Must implement CreateObjectPoolDraw

public abstract partial class ObjectPoolNode<T> : Node, LoopListener where T : ObjectPoolDrawApi
{
    [Export] protected Node2D poolParent;
    protected T poolDraw;
    protected ObjectPool poolData;
    protected int DATA_STRIDE; //stride is the amount of iterations the object has per given action
    public abstract T CreateObjectPoolDraw(int size, Node2D parent);
    public abstract int GetStartingSize();
    public abstract int GetDataStride();

    public abstract void OnUpdate(long frame, int count, List<float> dataArray);
    public abstract void OnDraw(long frame, float percentage, int count, List<float> dataArray);

    // Called when the node enters the scene tree for the first time.
    public override void _Ready() { }

    // Called every frame. 'delta' is the elapsed time since the previous frame.
    public override void _Process(double delta)
    {
        // Setup runs here, not in _Ready, and only while poolData is null, so it happens once on
        // the first processed frame. Until then OnUpdate and OnDraw would dereference a null
        // poolData.
        if (this.poolData is null)
        {
            int size = GetStartingSize();
            // The stride must be read before the pool is built, since ObjectPool takes it as a
            // constructor argument.
            DATA_STRIDE = GetDataStride();
            poolDraw = CreateObjectPoolDraw(size, poolParent);
            poolData = new ObjectPool(poolDraw, DATA_STRIDE, size);
            
            // Registration comes last, so the loop only calls back once poolDraw and poolData
            // exist.
            UpdateCoordinatorNode.instance.AddListener(this);
        }
    }

    /// <summary>
    /// Runs even if the node leaves before its first frame, when it was never added.
    /// </summary>
    public override void _ExitTree() { 
        UpdateCoordinatorNode.instance.RemoveListener(this); 
    }

    /// <summary>
    /// The input array is unused; each tick passes the live pool data and count to the subclass.
    /// </summary>
    public void OnUpdate(long frame, float[] input)
    {
        int count = poolData.count;
        List<float> dataArray = poolData.GetData();
        OnUpdate(frame, count, dataArray);
    }

    public void OnDraw(long frame, float percentage)
    {
        int count = poolData.count;
        List<float> dataArray = poolData.GetData();
        OnDraw(frame, percentage, count, dataArray);
    }
}
