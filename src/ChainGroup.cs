/*
 * Holds one chain's link sprites, ordered from the top link down.
 */
using Godot;

public partial class ChainGroup : Node2D {
	[Export] internal Sprite2D[] chainLinkArray;
}
