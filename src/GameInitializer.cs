/*
 * On entering the tree, loads the main save and the lethal-mode save, then hands both to the
 * player data manager.
 */
using Godot;

public partial class GameInitializer : Node
{
    public override void _Ready()
    {
        PlayerData mainData = SaveLoad.LoadMainPlayerData();
        PlayerData lethalData = SaveLoad.MaybeLoadLethalModeData();
        PlayerDataManager.ApplyLoad(mainData, lethalData);
    }
}
