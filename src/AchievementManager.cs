/*
 * Tracks which achievements are unlocked and unlocks them when the player first owns certain
 * upgrades or hits one of five jackpots. At startup it fills a cached unlock array by asking a
 * Steam bridge node about each achievement. Then it registers with PlayerDataManager for level-up
 * and jackpot callbacks. OnGameLoaded and both callbacks all end in UnlockAchievement, which tells
 * the bridge and marks the cache once per achievement.
 */
using Godot;
using System.Collections.Generic;

public partial class AchievementManager : Node, LevelUpListener, JackpotListener {
	[Export]
	private Node SteamApiBridge;

	const int ACHIEVEMENT_LEN = 51;

	/// <summary>
	/// Indexed by the Achievement enum's integer value, giving slots 0 through 50; it is static, so
	/// it persists across instances.
	/// </summary>
	private static bool[] unlockStatus = new bool[ACHIEVEMENT_LEN];

	static AchievementManager instance;

	private class UpgradeAchievement {
		internal UpgradeIndex upgrade;
		internal Achievement achievement;
		public UpgradeAchievement(UpgradeIndex upgrade, Achievement achievement) {
			this.upgrade = upgrade;
			this.achievement = achievement;
		}
	}

	/// <summary>
	/// Static, and _Ready appends to it; entries are removed once awarded, so each pair is only
	/// checked until its upgrade is owned.
	/// </summary>
	private static List<UpgradeAchievement> upgradeAchievementList = [];
	

	public override void _Ready() {
		instance = this;
		for (int i = 0; i < ACHIEVEMENT_LEN; i++) {
			// The cache starts from the bridge's answers, so achievements already unlocked on
			// Steam are never re-sent by UnlockAchievement.
			unlockStatus[i] = Steam_CheckAchievementUnlocked(i);
		}
		upgradeAchievementList.Add(new UpgradeAchievement(UpgradeIndex.DartsMagicGoober, Achievement.HIRE_MAGIC_MOUSE));
		upgradeAchievementList.Add(new UpgradeAchievement(UpgradeIndex.DartsGattlingGoober, Achievement.HIRE_RATTLING_GUNNER));
		upgradeAchievementList.Add(new UpgradeAchievement(UpgradeIndex.ScratchAbbacus, Achievement.HIRE_ABACUS_FROG));
		upgradeAchievementList.Add(new UpgradeAchievement(UpgradeIndex.ScratchAccountant, Achievement.HIRE_ACCOUNTANT_TOAD));
		upgradeAchievementList.Add(new UpgradeAchievement(UpgradeIndex.PachinkoBubbaUnlock, Achievement.HIRE_BUBBA));
		upgradeAchievementList.Add(new UpgradeAchievement(UpgradeIndex.PachinkoPokerPirateUnlock, Achievement.HIRE_POKER_PIRATE));
		upgradeAchievementList.Add(new UpgradeAchievement(UpgradeIndex.SushiJanitorUnlock, Achievement.HIRE_THE_JANITOR));
		upgradeAchievementList.Add(new UpgradeAchievement(UpgradeIndex.SushiWheelUnlock, Achievement.HIRE_POPPY));
		upgradeAchievementList.Add(new UpgradeAchievement(UpgradeIndex.GachaTrashGoose, Achievement.HIRE_TRASH_DUCK));
		upgradeAchievementList.Add(new UpgradeAchievement(UpgradeIndex.GachaGumballGoose, Achievement.HIRE_GUMBALL_GOOSE));
		PlayerDataManager.AddListener(this);
		PlayerDataManager.AddJackpotListener(this);
	}

	public override void _ExitTree() {
		PlayerDataManager.RemoveListener(this);
		PlayerDataManager.RemoveJackpotListener(this);
	}

	/// <summary>
	/// Depends on _Ready having set instance; it re-checks every remaining upgrade pair against the
	/// freshly loaded save.
	/// </summary>
	public static void OnGameLoaded() {
		instance.OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
	}

	internal static void UnlockAchievement(Achievement achievement) {
		int index = (int)achievement;
		
		if (unlockStatus[index]) {
			return;
		}
		
		// Before _Ready there is no bridge to call, so the cache stays false and a later call can
		// still unlock it.
		if (instance == null) {
			return;
		}

		GD.Print($"Unlocked Achievement {achievement}");
		instance.Steam_SetAchievement(index);
		unlockStatus[index] = true;
	}

	public void OnJackpot(int jackpot) {
		// Jackpot ids 0 to 4 map to five colors; any other value unlocks nothing.
		switch (jackpot) {
			case 0:
				UnlockAchievement(Achievement.JACKPOT_ORANGE);
				break;
			case 1:
				UnlockAchievement(Achievement.JACKPOT_GREEN);
				break;
			case 2:
				UnlockAchievement(Achievement.JACKPOT_PURPLE);
				break;
			case 3:
				UnlockAchievement(Achievement.JACKPOT_BLUE);
				break;
			case 4:
				UnlockAchievement(Achievement.JACKPOT_GREY);
				break;
		}
	}

	public void OnLevelUp(long[] upgradeLevels) {
		// Iterates backwards so RemoveAt(i) never shifts entries that have not been visited yet.
		for (int i = upgradeAchievementList.Count-1; i >= 0; i--) {
			if (PlayerDataManager.GetUpgradeLevel(upgradeAchievementList[i].upgrade) > 0) {
				GD.Print($"Unlocked Upgrade {i}");
				UnlockAchievement(upgradeAchievementList[i].achievement);
				upgradeAchievementList.RemoveAt(i);
			}
		}

	}

	private bool Steam_CheckAchievementUnlocked(int index) {
		// Bridge names are one-based, for example index 0 becomes "Ach1" and index 50 becomes
		// "Ach51".
		string pass = $"Ach{index+1}";
		return (bool)SteamApiBridge.Call("GetAchievement", pass);
	}

	private void Steam_SetAchievement(int index) {
		string pass = $"Ach{index+1}";
		SteamApiBridge.Call("SetAchievement", pass);
	}
}
