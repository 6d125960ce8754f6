/*
 * Holds board layout settings set in the inspector; PachinkoController reads the rows parity to
 * map bucket offsets.
 */
using Godot;

public partial class PachinkoData : Node
{
	[Export] public int spacingWidth = 50;
	[Export] public int spacingHeight = 50;
	[Export] public int firstRowSpacing = 75;

	[Export] public int maximumLeft = -1;
	[Export] public int maximumRight = -1;

	[Export] public bool destroyOffRail;

	[Export] public int rows = 2;

	public Vector2[] bucketPositions;
}
