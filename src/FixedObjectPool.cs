/*
 * Keeps a fixed-capacity pool: each object's floats sit in one flat array at DATA_STRIDE values
 * per slot, beside an alive flag and a MultiMesh drawer kept in step. New objects take slot count,
 * and deletions only clear flags. Compaction moves live slots to the front, so indices returned
 * earlier can change. It runs COMPACT_AFTER_FRAMES calls of OnFrame after the latest deletion, or
 * at once when CreateInstance finds the pool full.
 */
using Godot;
using System.Collections.Generic;

public class FixedObjectPool
{
    private const int COMPACT_AFTER_FRAMES = 20;
    private DrawImplMultiMesh2D drawApi; //API for drawing

    public int count; //count of entities in array (current size)
    private bool[] aliveArray; //array of alive entities (corresponding to indexes)
    private float[] dataArray; // the array of entity data, with stride of DATA_STRIDE, flat array

    private int DATA_STRIDE;
    private int MAXIMUM_SIZE;

    private int compactFrameTimer = -1;

    public FixedObjectPool(DrawImplMultiMesh2D drawApi, int DATA_STRIDE, int MAXIMUM_SIZE)
    {
        this.drawApi = drawApi;
        this.DATA_STRIDE = DATA_STRIDE;
        this.MAXIMUM_SIZE = MAXIMUM_SIZE;

        dataArray = new float[MAXIMUM_SIZE * DATA_STRIDE];
        aliveArray = new bool[MAXIMUM_SIZE];
    }

    public float[] GetData()
    {
        return dataArray;
    }
    public bool[] GetAlive()
    {
        return aliveArray;
    }

    private void MaybeReduceAndCompact(int start, int keepSize)
    {
        GD.Print("COMPACTING: ", start, " ", keepSize, " | ", MAXIMUM_SIZE);
        // Gathers up to keepSize alive slots from start upward and copies their data down to slots
        // 0, 1 and so on; dead slots and anything below start are dropped.
        int currentIndex = start - 1;
        List<int> keepList = new List<int>();
        for(int j = 0; j < keepSize; j++)
        {
            currentIndex++;
            while (currentIndex < MAXIMUM_SIZE && !aliveArray[currentIndex])
            {
                currentIndex++;
            }
            if(currentIndex >= MAXIMUM_SIZE){
                break;
            }
            keepList.Add(currentIndex);
            for (int i = 0; i < DATA_STRIDE; i++)
            {
                dataArray[j * DATA_STRIDE + i] = dataArray[currentIndex * DATA_STRIDE + i];
            }
        }

        for (int k = 0; k < MAXIMUM_SIZE; k++)
        {
            aliveArray[k] = k < keepList.Count;
        }
        drawApi.ReduceAndCompact(keepList);
        count = keepList.Count;
    }

    public int CreateInstance(params float[] values)
    {
        if (count >= MAXIMUM_SIZE)
        {
            // Keeps only the live slots of the upper half: with MAXIMUM_SIZE 8, live slots 5 and 7
            // become 0 and 1, slots 0 to 3 are dropped, and count becomes 2.
            MaybeReduceAndCompact(MAXIMUM_SIZE / 2, MAXIMUM_SIZE / 2);
        }
        int newIndex = count;
        count += 1;

        aliveArray[newIndex] = true;
        for (int i = 0; i < DATA_STRIDE; i++)
        {
            dataArray[newIndex * DATA_STRIDE + i] = values[i];
        }
        drawApi.ActivateInstance(newIndex);

        return newIndex;
    }
    public void OnFrame()
    {
        if (compactFrameTimer > 0)
        {
            compactFrameTimer--;
            if (compactFrameTimer <= 0)
            {
                MaybeReduceAndCompact(0, MAXIMUM_SIZE);
            }
        }
    }

    public void DeleteInstance(int deleteIndex)
    {
        aliveArray[deleteIndex] = false;

        drawApi.DeactivateInstance(deleteIndex, count);

        // Each deletion restarts the countdown.
        compactFrameTimer = COMPACT_AFTER_FRAMES;
    }

    public void DeleteAll()
    {
        // -1 cancels a pending compaction, and the data array is left as it is.
        compactFrameTimer = -1;
        drawApi.HideAll(count);
        System.Array.Clear(aliveArray, 0, aliveArray.Length);
        count = 0;
    }
}
