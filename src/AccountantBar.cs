/*
 * Holds the exported number display for a best-win value.
 */
using Godot;
using System.Numerics;

public partial class AccountantBar : Node2D
{
    [Export]
    public SpriteNumberControlNode bestWinValue;
}
