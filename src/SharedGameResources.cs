/*
 * Holds editor-assigned texture arrays for normal, mini and secret currency icons, reachable
 * through a static instance set on ready.
 */
using Godot;
using System.Numerics;

public partial class SharedGameResources : Node
{
    [Export]
    public Texture2D[] currencyIconList;
    [Export]
    public Texture2D[] miniCurrencyIconList;
    [Export]
    public Texture2D[] secretCurrencyIconList;
    [Export]
    public Texture2D[] secretMiniCurrencyIconList;

    public static SharedGameResources instance;

    public override void _Ready()
    {
        instance = this;
    }
}
