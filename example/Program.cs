// The game's start on the Godot engine stand-in (stubs/Godot): it does the engine's part at
// start-up and no more. It sets user:// to the folder given, adds the start nodes that need no
// scene, starts the main game as the menu's Start does, steps the loop for the seconds given,
// saves as quitting does, and prints what the save holds.
//   dotnet run --project example -- <folder> <seconds>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Godot;

string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
double seconds = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 10;
Directory.CreateDirectory(folder);
OS.SetUserDataDir(folder);

SceneTree tree = new SceneTree();
// GameInitializer reads the saves (or writes a new one); the loop must be ready before the
// listeners that register with it.
tree.Root.AddChild(new GameInitializer());
tree.Root.AddChild(new UpdateCoordinatorNode());
GameTimer gameTimer = new GameTimer();
tree.Root.AddChild(gameTimer);
tree.Root.AddChild(new Autosaver());

// The menu's Start: the regular game's slot is chosen and its attributes recalculated; a started
// game then goes in without the intro, which begins the game timer.
PlayerDataManager.SetDataForGame(false);
gameTimer.Begin();

tree.ProcessFor(seconds);

// Save and quit, as the settings' quit does.
PlayerDataManager.SaveGame(false);
tree.Quit();

PlayerData save = SaveLoad.LoadMainPlayerData();
Console.WriteLine("save: " + Path.Combine(folder, "save_game.sav"));
Console.WriteLine("currencies: " + string.Join(", ", save.currencyArray.Select(c => c.ToString())));
Console.WriteLine("secret currencies: " + string.Join(", ", save.secretCurrencyArray.Select(c => c.ToString())));
Console.WriteLine("upgrade levels bought: " + save.upgradeLevels.Sum());
Console.WriteLine("unlocked worlds: " + save.unlockedWorlds + ", started: " + save.startedGame + ", NG+: " + save.NGPlus);
Console.WriteLine("frame timer: " + save.frameTimer + " frames (" + Utils.FramesToTimeString(save.frameTimer) + ")");
