/*
 * When this Godot node is ready, it prints CurrencyManager.GetBigIntForDisplay output for a fixed
 * series of BigInteger values, so the formatter's text can be checked by eye.
 */
using Godot;
using System.Numerics;

[ScriptPath("res://Test/BigIntTest.cs")]
public partial class BigIntTest : Node
{
	public override void _Ready()
	{
        // The values climb from ten thousand upward, and most carry nonzero digits below their
        // leading ones.
        GD.Print(CurrencyManager.GetBigIntForDisplay(new BigInteger(10000)));
        GD.Print(CurrencyManager.GetBigIntForDisplay(new BigInteger(102000)));
        GD.Print(CurrencyManager.GetBigIntForDisplay(new BigInteger(1024000)));
        GD.Print(CurrencyManager.GetBigIntForDisplay(new BigInteger(20325000)));


        GD.Print(CurrencyManager.GetBigIntForDisplay(new BigInteger(104006000)));
        GD.Print(CurrencyManager.GetBigIntForDisplay(new BigInteger(1000007000)));

        // These values exceed the int range, so they go through BigInteger's long constructor.
        GD.Print(CurrencyManager.GetBigIntForDisplay(new BigInteger(2000000008000)));
        GD.Print(CurrencyManager.GetBigIntForDisplay(new BigInteger(3000000000009000)));

        GD.Print(CurrencyManager.GetBigIntForDisplay(new BigInteger(12000000000009000)));
    }
}
