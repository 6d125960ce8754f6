/*
 * Runs a settings panel that slides in from above the screen and covers window mode, music track
 * choice, volume sliders, language, a main-menu/quit confirmation and a multi-click clear-data
 * dialog. _Ready wires every button, builds one language button per entry of a static table, loads
 * saved preferences and picks a locale. A single static instance backs the static Open, Close,
 * Toggle and IsOpen entry points, so the node must have readied before they are called. Edits set
 * hasChanges, and preferences are written to the prefs file only when the panel closes or the quit
 * confirmation runs. Opening and closing only set shouldBeOpen; _Process then moves openTimer
 * toward 1 or 0 and derives position and panel alpha from it.
 */
using Godot;
using System;

public partial class SettingsManager : Node2D
{
	/// <summary>
	/// Highest selectable music index; UpdateMusic caps the selection at the lower of this and the
	/// unlocked world count, so with 2 worlds unlocked indices 0 to 2 are reachable.
	/// </summary>
	private const int MUSIC_MAX_ARRAY_INDEX = 4;

	[Export]
	BaseButton fullscreenButton;
    [Export]
    BaseButton windowButton;
    [Export]
	TextureRect fullscreenButtonIcon;
	[Export]
    TextureRect windowButtonIcon;

    [Export]
	Texture2D iconEmpty;
	[Export]
	Texture2D iconFull;

    [Export]
    BaseButton musicLeft;
    [Export]
    BaseButton musicRight;
    [Export]
    Label musicNameLabel;

    /// <summary>
    /// Static so UpdateSelectedMusic can set it through the class; it is the first value saved
    /// after the version number.
    /// </summary>
    private static int currentMusic = 0;

    [Export]
    TextureButton closeButton;

	/// <summary>
	/// Each slider's array index is the channel passed to AudioManager.SetVolume; only elements 0
	/// to 2 are saved and loaded.
	/// </summary>
	[Export]
	HSlider[] audioSliderArray;

	[Export]
	Panel panel;

	[Export]
	Control exitButtonGroup;
	[Export]
	BaseButton mainMenuButton;
	[Export]
	BaseButton quitButton;
	[Export]
	Control confirmButtonGroup;
	[Export]
	BaseButton yesButton;
	[Export]
	BaseButton noButton;

	[Export]
	Control languageButtonContainer;
	[Export]
	PackedScene languageButtonScene;
	/// <summary>
	/// Filled in _Ready in languagePairs order, so a button's index equals its language index.
	/// </summary>
	BaseButton[] languageButtonArray;
	/// <summary>
	/// Elements 0 to 3 are used for the ja, zh, ko and ru labels.
	/// </summary>
	[Export]
	Theme[] languageThemeArray;
	/// <summary>
	/// -1 means no saved choice; _Ready then matches the OS locale and falls back to index 0.
	/// </summary>
	int currentLanguageIndex = -1;

    [Export]
    BaseButton clearDataMiniButton;
    [Export]
    BaseButton clearDataConfirmButton;
    [Export]
    BaseButton clearDataCancelButton;
    [Export]
    Node2D clearDataSmallUi;
    [Export]
    Node2D clearDataBigUi;
    [Export]
    Label clearDataMessageLabel;
	const int CLICKS_FOR_CLEAR = 10;
	int clearDataClicks = 0;
	bool clearDataActive = false;
	/// <summary>
	/// Starting below zero keeps the small clear-data UI's alpha at or below zero for about 0.8
	/// seconds after opening, and it reaches full opacity one second later.
	/// </summary>
	float clearDataSmallUiTimer = -0.8f;

    /// <summary>
    /// Positions are saved as the language index, so reordering entries changes what existing
    /// preference files select.
    /// </summary>
    static LanguagePair[] languagePairs = new LanguagePair[] {
		new LanguagePair("en", "English"),
		new LanguagePair("de", "Deutsch"),
		new LanguagePair("fr", "Français"),
		new LanguagePair("ja", "日本語"),
		new LanguagePair("zh", "简体中文"),
		new LanguagePair("ko", "한국어"),
		new LanguagePair("ru", "Русский"),
		new LanguagePair("es", "Español"),
		new LanguagePair("pl", "Polski"),
		new LanguagePair("pt", "Português")
	};
	private class LanguagePair
	{
		internal string languageCode;
		internal string displayString;
		public LanguagePair(string languageCode, string displayString)
		{
			this.languageCode = languageCode;
			this.displayString = displayString;
		}
	}

    /// <summary>
    /// shouldBeOpen is the target state, openTimer the slide progress from 0 to about 1, and
    /// hasChanges marks unsaved preferences.
    /// </summary>
    bool shouldBeOpen = false;
	float openTimer = 0;
	bool hasChanges = false;

	static SettingsManager instance;
	public override void _Ready()
	{
		instance = this;

		// Starts at the same off-screen height that the slide animation in _Process uses as its
		// closed end.
		Position = new Vector2(0, -542f);

		// Window mode applies at once and goes to its own config file, independent of hasChanges
		// and the prefs file.
		fullscreenButton.Pressed += () => {
			DisplayServer.WindowSetMode(DisplayServer.WindowMode.Fullscreen);
			UpdateDisplayButtons(false);
			SaveConfig(DisplayServer.WindowMode.Fullscreen);
		};
		windowButton.Pressed += () => {
			DisplayServer.WindowSetMode(DisplayServer.WindowMode.Windowed);
			UpdateDisplayButtons(true);
			SaveConfig(DisplayServer.WindowMode.Windowed);
		};

		closeButton.Pressed += () => {
			shouldBeOpen = false;
			OnClose();
		};

		musicLeft.Pressed += () => {
			SelectMusic(-1);
			hasChanges = true;
		};
		musicRight.Pressed += () => {
			SelectMusic(1);
			hasChanges = true;
		};

		for (int i = 0; i < audioSliderArray.Length; ++i)
		{
			// A per-iteration copy, so each handler captures its own slider index rather than the
			// shared loop variable.
			int indexToUse = i;
			audioSliderArray[indexToUse].ValueChanged += (double value) =>
			{
				hasChanges = true;
				// Slider values are divided by 100, so a slider at 75 sets volume 0.75.
				OnAudioChange(indexToUse, (float)value / 100.0f);
			};
		}

		// These buttons only arm an action and swap to the confirm group; yesButton performs it.
		mainMenuButton.Pressed += () =>
		{
			currentExitAction = ACTION_MAIN_MENU;
			exitButtonGroup.Hide();
			confirmButtonGroup.Show();
		};
		quitButton.Pressed += () =>
		{
			currentExitAction = ACTION_QUIT;
			exitButtonGroup.Hide();
			confirmButtonGroup.Show();
		};
		noButton.Pressed += () =>
		{
			currentExitAction = ACTION_NONE;
			exitButtonGroup.Show();
			confirmButtonGroup.Hide();
		};
		yesButton.Pressed += () =>
		{
			switch (currentExitAction)
			{
				// With nothing armed, yes does nothing and the confirm group stays visible.
				case ACTION_NONE:
					return;
				case ACTION_MAIN_MENU:
					currentExitAction = ACTION_NONE;
					PlayerDataManager.SaveGame(false);
					if(MainMenuManager.ON_MAIN_MENU)
					{
						shouldBeOpen = false;
						OnClose();
					}
					else
					{
						mainMenuButton.Visible = false;
						MainMenuManager.ReturnToMenu();
						shouldBeOpen = false;
						OnClose();
					}
					break;
				case ACTION_QUIT:
					currentExitAction = ACTION_NONE;
					PlayerDataManager.SaveGame(false);
					// Quitting never passes through OnClose, so pending preferences are flushed
					// here before the tree quits.
					if(hasChanges)
					{
						WriteSettingsToFile();
						hasChanges = false;
					}
					GetTree().Quit();
					break;
			}
		};

		languageButtonArray = new BaseButton[languagePairs.Length];
		for (int i = 0; i < languagePairs.Length; ++i)
		{
			int languageIndex = i;
			BaseButton newButton = languageButtonScene.Instantiate<BaseButton>();
			Label label = newButton.GetChild<Label>(0);
			label.Text = languagePairs[i].displayString;
			// These labels drop the scene's font overrides and take a theme from
			// languageThemeArray instead.
			switch (languagePairs[i].languageCode)
			{
				case "ja":
					label.RemoveThemeFontOverride("font");
                    label.RemoveThemeFontSizeOverride("font_size");
                    label.Theme = languageThemeArray[0];
					break;
				case "zh":
                    label.RemoveThemeFontOverride("font");
                    label.RemoveThemeFontSizeOverride("font_size");
                    label.Theme = languageThemeArray[1];
					break;
				case "ko":
                    label.RemoveThemeFontOverride("font");
                    label.RemoveThemeFontSizeOverride("font_size");
                    label.Theme = languageThemeArray[2];
					break;
				case "ru":
                    label.RemoveThemeFontOverride("font");
                    label.RemoveThemeFontSizeOverride("font_size");
                    label.Theme = languageThemeArray[3];
					break;
			}
			newButton.Pressed += () => {
				// Pressing the active language is ignored, so hasChanges is not set for a no-op.
				if(languageIndex == currentLanguageIndex)
				{
					return;
				}
				currentLanguageIndex = languageIndex;
				hasChanges = true;
				UpdateCurrentLanguage();
			};
			languageButtonContainer.AddChild(newButton);
			languageButtonArray[i] = newButton;
		}

		clearDataMiniButton.Pressed += clearMiniPress;
		clearDataConfirmButton.Pressed += clearConfirmPress;
		clearDataCancelButton.Pressed += clearCancelPress;
		clearDataBigUi.Hide();
		clearDataSmallUi.Hide();
		// Shows the full count of 10 remaining clicks.
		clearDataMessageLabel.Text = Utils.TranslationReplace("CLEAR_DATA_MSG", CLICKS_FOR_CLEAR - clearDataClicks);

        exitButtonGroup.Show();
        confirmButtonGroup.Hide();

        // Must run before UpdateMusic, which clamps the loaded track, and before the locale
        // fallback, which only runs when no index was loaded.
        ReadSettingsFromFile();
        // Passing false clamps and labels the track without queueing music.
        UpdateMusic(false);

        // For example an OS locale of fr selects index 2; a locale not in the table keeps index 0.
        if(currentLanguageIndex < 0)
		{
			currentLanguageIndex = 0;
			string loc = OS.GetLocaleLanguage();
			GD.Print("DEFAULT_LANG: " + loc);
			for(int i = 0; i < languagePairs.Length; i++)
			{
				if (languagePairs[i].languageCode == loc)
				{
					currentLanguageIndex = i;
					break;
				}
			}
		}

		UpdateCurrentLanguage();

		// With auto-accept off, closing the window arrives as NotificationWMCloseRequest in
		// _Notification, which saves the game and then quits.
		GetTree().AutoAcceptQuit = false;
	}

	public override void _Notification(int what)
	{
		if (what == NotificationWMCloseRequest)
		{
            PlayerDataManager.SaveGame(false);
            GetTree().Quit();
        }
    }

    static void SaveConfig(DisplayServer.WindowMode mode)
	{
		try
		{
            var settingsConfig = new ConfigFile();
            // Stores the mode as an int under the display section; any exception is printed rather
            // than thrown.
            settingsConfig.SetValue("display", "window/size/mode", (int)mode);
            settingsConfig.Save("user://window_override.cfg");
        }
		catch(Exception e)
		{
			GD.PrintErr(e);
		}
	}

	public override void _Input(InputEvent inputEvent)
	{
		if(inputEvent.IsActionPressed("Menu"))
		{
			// An open shop takes the Menu action first; only otherwise is the panel toggled.
			if (UiController.ShopOpen())
			{
				UiController.AttemptCloseShop();
			}
			else
			{
				ToggleSettings();
			}
		}
	}

	void UpdateCurrentLanguage()
	{
		for (int i = 0; i < languageButtonArray.Length; ++i)
		{
			// The selected language's button is disabled and drawn full colour; the rest are
			// greyed.
			languageButtonArray[i].Disabled = currentLanguageIndex == i;
			languageButtonArray[i].Modulate = currentLanguageIndex == i ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;
		}

		if (currentLanguageIndex < 0)
		{
			return;
		}
		TranslationServer.SetLocale(languagePairs[currentLanguageIndex].languageCode);
	}

	private void OnOpen()
	{
		clearDataClicks = 0;
        clearDataActive = false;
        // Index -1 moves this node to the end of its parent's children so it draws above its
        // siblings.
        GetParent().MoveChild(this, -1);

		UpdateDisplayButtons(DisplayServer.WindowGetMode() == DisplayServer.WindowMode.Windowed);
        exitButtonGroup.Show();
        confirmButtonGroup.Hide();

		mainMenuButton.Visible = !MainMenuManager.ON_MAIN_MENU;

		// The clear-data entry appears only once a game has started and not while entering one; it
		// starts transparent and fades in through _Process.
		clearDataSmallUi.Visible = !MainMenuManager.ENTERING_GAME && PlayerDataManager.IsGameStarted();
		clearDataSmallUiTimer = -0.8f;
		clearDataSmallUi.Modulate = new Color(1, 1, 1, 0);
        clearDataBigUi.Visible = false;

		AudioManager.PlayAudio(Sfx.UI_OPEN_SETTINGS);
    }

	private void OnClose()
	{
        // Resetting here means a reopened panel always starts the clear-data count at zero.
        clearDataClicks = 0;
        clearDataActive = false;
		clearDataSmallUi.Visible = false;
		clearDataBigUi.Visible = false;

        AudioManager.PlayAudio(Sfx.UI_CLOSE_SETTINGS);

        if (hasChanges)
		{
			WriteSettingsToFile();
			hasChanges = false;
		}
	}

	private void UpdateDisplayButtons(bool isWindowed)
	{
		// The active mode's button is disabled, full colour and shows iconFull; for example
		// isWindowed true disables windowButton.
		fullscreenButton.Disabled = !isWindowed;
		windowButton.Disabled = isWindowed;

		fullscreenButton.Modulate = fullscreenButton.Disabled ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;
		windowButton.Modulate = windowButton.Disabled ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;

		fullscreenButtonIcon.Texture = fullscreenButton.Disabled ? iconFull : iconEmpty;
		windowButtonIcon.Texture = windowButton.Disabled ? iconFull : iconEmpty;
    }

	public override void _Process(double delta)
	{
		bool isMoving = false;

        // openTimer moves by delta each frame toward 1 when opening and 0 when closing, and may
        // overshoot slightly; the eased position runs from -542 at 0 to 0 at 1.
        if (openTimer < 1 && shouldBeOpen)
        {
			openTimer += (float)delta;
			isMoving = true;
        }
		else if(openTimer > 0 && !shouldBeOpen)
		{
			openTimer -= (float)delta;
			isMoving = true;
		}

        if (isMoving)
        {
			Position = new Vector2(0, Utils.easeOutBack(-542f, 0, openTimer));
            panel.SelfModulate = new Color(1, 1, 1, (float)Utils.smoothstep(0, 1, openTimer));
        }

		// Disabled buttons keep the colour set by UpdateDisplayButtons; enabled ones highlight on
		// hover.
		if(!fullscreenButton.Disabled)
			fullscreenButton.Modulate = fullscreenButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;

        if (!windowButton.Disabled)
            windowButton.Modulate = windowButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;

        if (mainMenuButton.Visible)
			mainMenuButton.Modulate = mainMenuButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.SLIGHTLY_INACTIVE;
        if (quitButton.Visible)
            quitButton.Modulate = quitButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.SLIGHTLY_INACTIVE;
        if (yesButton.Visible)
            yesButton.Modulate = yesButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.SLIGHTLY_INACTIVE;
        if (noButton.Visible)
            noButton.Modulate = noButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.SLIGHTLY_INACTIVE;

		if(clearDataSmallUi.Visible && clearDataSmallUiTimer < 1)
		{
			clearDataSmallUiTimer += (float)delta;
			// The timer itself is the alpha, so the fade lasts one second once it passes zero.
			clearDataSmallUi.Modulate = new Color(1, 1, 1, clearDataSmallUiTimer);
        }

		if(clearDataSmallUi.Visible)
			clearDataMiniButton.Modulate = clearDataMiniButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;

		if (clearDataBigUi.Visible)
		{
            clearDataConfirmButton.Modulate = clearDataConfirmButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;
            clearDataCancelButton.Modulate = clearDataCancelButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;
        }
    }

    void SelectMusic(int dir)
	{
		// Can step outside the valid range; UpdateMusic clamps it back.
		currentMusic += dir;
		UpdateMusic(true);
	}

    void UpdateMusic(bool canUpdate)
	{
		int worldsUnlocked = PlayerDataManager.GetUnlockedWorlds();
        int maxUnlocked = Mathf.Min(MUSIC_MAX_ARRAY_INDEX, worldsUnlocked);
		currentMusic = Utils.clampI(currentMusic, 0, maxUnlocked);
		// Builds a key such as MUSIC_Name2 from the clamped index.
		musicNameLabel.Text = "MUSIC_Name" + currentMusic;
		musicLeft.Disabled = currentMusic <= 0;
		musicRight.Disabled = currentMusic >= maxUnlocked;
        if (canUpdate) //not when reading from file
        {
			// The queued MusicIndex is one above the selection, so selection 0 queues value 1.
			AudioManager.QueueMusic((MusicIndex)(1 + currentMusic));
        }
    }

    /// <summary>
    /// Sets the selection from outside the panel; it clamps and relabels without playing, and marks
    /// the choice for saving on the next close.
    /// </summary>
    internal static void UpdateSelectedMusic(int newMusicUnlocked)
    {
        currentMusic = newMusicUnlocked;
		instance.UpdateMusic(false);
		instance.hasChanges = true;
    }

    void OnAudioChange(int audio, float value)
    {
        AudioManager.SetVolume(audio, value);
    }

	void clearMiniPress()
	{
        clearDataBigUi.Show();
        clearDataSmallUi.Hide();

		clearDataClicks = 0;
		clearDataActive = true;
        clearDataMessageLabel.Text = Utils.TranslationReplace("CLEAR_DATA_MSG", CLICKS_FOR_CLEAR - clearDataClicks);
    }
    void clearConfirmPress()
	{
		// Any press when the dialog is not armed, the game is being entered or the big UI is
		// hidden is treated as a cancel.
		if(!clearDataActive || MainMenuManager.ENTERING_GAME || !clearDataBigUi.Visible)
		{
            clearCancelPress();
            return;
		}

        clearDataClicks++;
        clearDataMessageLabel.Text = Utils.TranslationReplace("CLEAR_DATA_MSG", CLICKS_FOR_CLEAR - clearDataClicks);
		// Each valid press lowers the shown count; the tenth clears all data and closes the panel.
		if(clearDataClicks >= CLICKS_FOR_CLEAR)
		{
            PlayerDataManager.ClearAllData();
            MainMenuManager.OnClearAllData();
			CloseSettings();
        }

	}
    void clearCancelPress()
	{
		clearDataBigUi.Hide();
        clearDataSmallUi.Show();

        clearDataClicks = 0;
        clearDataActive = false;
    }

    /// <summary>
    /// These static entry points go through instance, which _Ready sets.
    /// </summary>
    public static void OpenSettings()
	{
		instance.shouldBeOpen = true;
		instance.OnOpen();
	}

	public static void CloseSettings()
	{
		instance.shouldBeOpen = false;
        instance.OnClose();
    }

    public static void ToggleSettings()
	{
		instance.shouldBeOpen = !instance.shouldBeOpen;
		if(instance.shouldBeOpen)
		{
			instance.OnOpen();
		}
		else
		{
            instance.OnClose();
        }
	}

	public static bool IsOpen()
	{
		// openTimer is the slide progress, so the panel counts as open once it has started to come
		// on screen.
		return instance.openTimer > 0.1f; //using a threshold for when it starts showing up on screen
	}

	internal static void PlayCurrentMusic()
	{
		instance.UpdateMusic(true);
    }

	/// <summary>
	/// Action armed by mainMenuButton or quitButton and carried out by yesButton.
	/// </summary>
	const int ACTION_NONE = 0;
    const int ACTION_MAIN_MENU = 1;
    const int ACTION_QUIT = 2;
    int currentExitAction = ACTION_NONE;

    /// <summary>
    /// Prefs layout is a 32-bit version, the music int, three slider doubles and the language int;
    /// reader and writer must keep this order.
    /// </summary>
    const string PREF_PATH = "user://prefs.sav";
	const int VERSION = 1;
    void ReadSettingsFromFile()
    {
		if(!FileAccess.FileExists(PREF_PATH))
		{
			// Leaving -1 lets _Ready choose the language from the OS locale.
			currentLanguageIndex = -1; //should use app lang if not set yet
			return;
		}
		using FileAccess file = FileAccess.Open(PREF_PATH, FileAccess.ModeFlags.Read);

		// A version mismatch returns before anything is read, keeping the defaults.
		if(file.Get32() != VERSION)
		{
			return;
        }

		currentMusic = Save.LoadInt(file);

		// SetValueNoSignal skips ValueChanged, so loading does not set hasChanges; the loop below
		// then applies the volumes directly.
		audioSliderArray[0].SetValueNoSignal(Save.LoadDouble(file));
        audioSliderArray[1].SetValueNoSignal(Save.LoadDouble(file));
        audioSliderArray[2].SetValueNoSignal(Save.LoadDouble(file));
		for(int i = 0; i < 3; ++i)
		{
			OnAudioChange(i, (float)audioSliderArray[i].Value / 100.0f);
		}

		currentLanguageIndex = Save.LoadInt(file);
    }

	void WriteSettingsToFile()
	{
		using FileAccess file = FileAccess.Open(PREF_PATH, FileAccess.ModeFlags.Write);

		// Write mode replaces the file, so every field is written in the same order
		// ReadSettingsFromFile reads it.
		file.Store32(VERSION);

		Save.SaveInt(file, currentMusic);

		Save.SaveDouble(file, audioSliderArray[0].Value);
        Save.SaveDouble(file, audioSliderArray[1].Value);
        Save.SaveDouble(file, audioSliderArray[2].Value);

		Save.SaveInt(file, currentLanguageIndex);
    }
}
