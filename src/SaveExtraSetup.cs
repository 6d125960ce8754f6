using Godot;
using System.Numerics;

/// <summary>
/// This deals with setup for a new init, outside of Default values only.
/// (Default meaning Rank 1)
/// For example, this class handles things like adding +1 NG+ by mimimic
/// of incrementing by one, etc.
/// These are things that do not care about starting save game values, but 
/// are still the case when beginning a game.
/// </summary>
public class SaveExtraSetup {

    /// <summary>
    /// This is used for a brand-new game
    /// </summary>
    internal static void SetupRegularGame(PlayerData data) {
    }

    /// <summary>
    /// This is used for a new NewGamePlus game
    /// </summary>
    internal static void SetupNewGamePlus(PlayerData data, long currentNewGamePlusCount) {
        // One cycle higher than the finished game.
        data.NGPlus = currentNewGamePlusCount + 1;
        // Marks the game as complete so NG+ saves treat it as already beaten.
        data.completedGame = true;
        for(int i = 0 ; i < data.tutorialCounters.Length; i++) {
            data.tutorialCounters[i] = 1; // The tutorial counter is set to 1 which removes all tutorial stuff
        }
    }

    /// <summary>
    /// This is used for a new Lethal Mode Game
    /// </summary>
    internal static void SetupLethalMode(PlayerData data) {
        // The lethal flag lives on the data itself, separate from the slot-reference check in
        // PlayerDataManager.
        data.isLethalMode = true;
        data.completedGame = true; // this is what is used to allow replaying intro dialogues
    }
}
