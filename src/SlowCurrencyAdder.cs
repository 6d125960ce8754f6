/*
 * Spreads currency grants over several frames. DistributeCurrency queues an amount for one of six
 * currency slots and may raise that slot's per-frame rate. Each _Process call then passes one
 * rate's worth to PlayerDataManager.AddCurrency until the queue empties.
 */
using Godot;
using System.Numerics;

public partial class SlowCurrencyAdder : Node
{
    public static SlowCurrencyAdder instance;

    public BigInteger[] currencyToAdd = new BigInteger[6];
    public BigInteger[] currencyPerFrame = new BigInteger[6];
    
    public override void _Ready()
    {
        instance = this;
    }

    public override void _Process(double delta)
    {
        for (int i=0; i<currencyToAdd.Length; i++)
        {
            // The last partial step adds whatever remains and resets the rate, so the next grant
            // starts from zero.
            if (currencyToAdd[i] < currencyPerFrame[i])
            {
                PlayerDataManager.AddCurrency(i, currencyToAdd[i]);
                currencyToAdd[i] = 0;
                currencyPerFrame[i] = 0;
            }
            else
            {
                currencyToAdd[i] -= currencyPerFrame[i];
                PlayerDataManager.AddCurrency(i, currencyPerFrame[i]);
            }
        }
    }

    public void DistributeCurrency(int i, BigInteger value)
    {
        currencyToAdd[i] += value;
        // Aims for about 100 steps, falling back to 10 or one step for small values, e.g. 250→2,
        // 50→5, 7→7. A slot's rate only grows until its queue drains.
        BigInteger perFrame = value / 100;
        if (perFrame == 0) { perFrame = value / 10; }
        if (perFrame == 0) { perFrame = value; }
        if (perFrame > currencyPerFrame[i])
        {
            currencyPerFrame[i] = perFrame;
        }
    }
}
