/*
 * Shows one world's secret currency balance: ChangeWorld picks the world and refreshes only on a
 * change, and _Process re-reads the balance every frame once a world is set.
 */
using Godot;
using System.Numerics;


public partial class SecretCurrencyText : SpriteNumberControlNode
{

    /// <summary>
    /// -1 means no world chosen yet, so _Process draws nothing until ChangeWorld runs.
    /// </summary>
    public int currentWorld = -1;
    public BigInteger currentValue;

    public void ChangeWorld(int newWorld)
    {
        if (currentWorld != newWorld)
        {
            currentWorld = newWorld;
            UpdateValue(CurrencyManager.GetBigIntForDisplay(PlayerDataManager.GetSecretCurrency(currentWorld)), 10 + currentWorld);
        }
    }

    public override void _Process(double delta)
    {
        if (currentWorld < 0) return;

        UpdateValue(CurrencyManager.GetBigIntForDisplay(PlayerDataManager.GetSecretCurrency(currentWorld)), -1);
    }
}
