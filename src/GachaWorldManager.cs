/*
 * Shows the drawer and odds panel only when returning to gameplay, and hides them otherwise.
 */
using Godot;

public partial class GachaWorldManager : Node2D, WorldManager
{
	[Export]
	private Node2D drawer;
	[Export]
	private Control odds;
	
	public void OnWorldTransitonStatus(bool isBackToGameplay)
	{
		drawer.Visible = isBackToGameplay;
		odds.Visible = isBackToGameplay;
	}
}
