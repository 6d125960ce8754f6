using Godot;

/// <summary>
/// Performs logic for upgrades
/// Inherits self-registering properties and methods from UiController
/// </summary>
public partial class UpgradeManager : UiController {

	[Export]
	public Texture2D[] bgTexArray;

	[Export]
	public TextureRect bgDisplay;

	[Export]
	public Control[] worldUpgrades;

	/// <inheritdoc/>
	public override void _Ready(){
		base._Ready();
	} //override for self-register method

	/// <summary>
	/// Hides all upgrade tables except for the one associated with the last worldID
	/// </summary>
	public void OnWorldChange(int newWorldId){
		for (int i=0; i<worldUpgrades.Length; i++){
			// Index i is the world id, so exactly one table stays visible; an id with no table
			// hides them all.
			worldUpgrades[i].Visible = newWorldId == i;
		}

		// newWorldId indexes bgTexArray directly, so it needs a texture for every world id; out of
		// range throws IndexOutOfRangeException after the tables are already toggled.
		bgDisplay.Texture = bgTexArray[newWorldId];
	}
}
