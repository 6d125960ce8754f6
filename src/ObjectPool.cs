/*
 * Keeps pooled instances as flat records of dataStride floats in one list, and mirrors every
 * change through ObjectPoolDrawApi calls. Live records always occupy indices 0 to count-1.
 */
using Godot;
using System.Collections.Generic;

public class ObjectPool
{
    private ObjectPoolDrawApi drawApi;
    public int count;
    List<float> dataArray;
    int dataStride;

    public ObjectPool(ObjectPoolDrawApi drawApi, int dataStride, int startSize)
    {
        this.drawApi = drawApi;
        this.dataStride = dataStride;

        dataArray = new List<float>(startSize);
        for (int index = 0; index < startSize; index++)
        {
            NewInstance(index);
        }
        drawApi.HideAll(startSize);
    }

    public List<float> GetData()
    {
        return dataArray;
    }

    private void NewInstance(int index)
    {
        for (int i = 0; i < dataStride; i++)
        {
            dataArray.Add(0);
        }

        drawApi.NewInstance(index);
    }

    public int CreateInstance(params float[] values)
    {
        // A new slot is added only when every allocated slot is live. For example, stride 4 with 3
        // live records and 12 floats appends floats 12..15 and draw instance 3.
        if (count * dataStride == dataArray.Count)
        {
            NewInstance(count);
        }

        var nextIndex = count;
        count++;
        for (int i = 0; i < dataStride; i++)
        {
            dataArray[nextIndex * dataStride + i] = values[i];
        }

        drawApi.ActivateInstance(nextIndex);

        return nextIndex;
    }

    public void DeleteInstance(int deleteIndex)
    {
        // The last live record is moved into the hole so live records stay packed. With stride 3,
        // deleting index 0 of 2 copies floats 3..5 over 0..2, so the record known as index 1 is
        // now at index 0.
        count--;
        var lastIndice = count;

        drawApi.DeactivateInstance(deleteIndex, lastIndice);

        if (lastIndice != deleteIndex)
        {
            for (int i = 0; i < dataStride; i++)
            {
                dataArray[deleteIndex * dataStride + i] = dataArray[lastIndice * dataStride + i];
            }
        }
    }

    public void DeleteAll()
    {
        // Only hides and forgets the live records; the float storage and draw instances stay
        // allocated for reuse.
        drawApi.HideAll(count);
        count = 0;
    }
}
