/*
 * Runs the main menu from its loading fade through entering the game and back again. Each frame,
 * _Process advances several independent timers: it fades out the loading overlay and starts a
 * threaded load of the main scene, fades in the boss art, slides the link buttons, and zooms or
 * slides the menu world. A button press loads save data and then either calls StartGame directly
 * for a started save or queues the boss start. StartGame sets readyToStartGame, and _Process then
 * instantiates the loaded scene at x=1920 and slides menuWorld left by 1920, after which
 * CompleteMove hands off to the intro or the game. The static ReturnToMenu, reached through the
 * stored instance, reverses the slide and frees the game instance partway back.
 */
using Godot;

public partial class MainMenuManager : Node
{
	public static bool ON_MAIN_MENU = true;
	public static bool ENTERING_GAME = false;

	//Exports
	[Export] BoilermanAnim boss;
	[Export] Node2D loadingGroup;
	[Export] Sprite2D loadingLayerBg;
	[Export] Sprite2D loadingLayer1;
	[Export] Sprite2D loadingLayer2;
	[Export] BaseButton[] mainMenuButton;
	[Export] Node2D menuWorld;
	[Export] Node2D bigModePivot;
	[Export] Texture2D[] boardTexArray;
	[Export] Texture2D[] boardLitTexArray;
	[Export] Sprite2D linkButtonGroup;
	[Export] TextureButton idleonButton;
	[Export] Label primaryGameModeTitle;
	[Export] Label lethalModeTitle;
	[Export] Label lethalModeDesc;
	[Export] Control lethalModeLock;
	[Export] CrossoverManager crossoverWindow;
	[Export] Sprite2D titleCardDisplay;
	[Export] Texture2D[] titleCardTex;

	//Values
	internal static bool LETHAL_MODE_UNLOCKED = false;

	/// <summary>
	/// Starts at -0.25 s, so the ratio stays clamped at 0 for the first quarter second. The
	/// threaded scene request waits until the ratio rises above 0, and the overlay is gone 1.5 s
	/// after start.
	/// </summary>
	float loadingTimer = -250f / 1000f;
	const float LOADING_EXIT_DURATION = 1250f / 1000f;

	float revealTimer = 0;
	const float REVEAL_DELAY = 1600f / 1000f;
	const float REVEAL_DURATION = 2f;
	const float TOTAL_REVEAL = REVEAL_DELAY + REVEAL_DURATION;

	bool sceneLoadStarted = false;
	bool mainGameInst = false;

	/// <summary>
	/// Starting at the full duration keeps the link-slide block in _Process idle until
	/// StartGamePress resets this to 0.
	/// </summary>
	float linkExit = LINK_EXIT_DURATION;
	const float LINK_EXIT_DURATION = 700f / 1000f;

	[Export] ChainController chainController;

	const string MAIN_SCENE_PATH = "scenes/main.tscn";

	/// <summary>
	/// Holds each button's last hover result so a board texture is swapped only when the hover
	/// state changes.
	/// </summary>
	bool[] buttonHoverState;
	bool startExiting = false;
	float exitTimer;
	float exitDelay;

	bool startZoom = false;
	float zoomTimer = 0;

	bool miniZoom = false;
	float miniTimer = 0;
	/// <summary>
	/// miniTimer begins at -5, so the zoom-in input reaches 0 only 5 s after CutsceneStart.
	/// </summary>
	const float MINI_START = -5f;
	const float MINI_ZOOM_TOTAL_DURATION = 8.2f;
	const float MINI_ZOOM_IN_DURATION = 6f;
	const float MINI_ZOOM_OUT_DURATION = 1f;

	bool returningToMenu = false;
	float returnTimer = 0;
	bool returnBeenHalfway = false;
	const float RETURN_DURATION = 2f;

	bool readyToStartGame = false;
	
	PackedScene mainGameScene;
	Node2D mainGameRef;

	static MainMenuManager instance;

	[Export] Sprite2D roomTransitionSegment;
	[Export] LoadingScreen loadingSpinner;
	bool exitScaleUp;

	public override void _Ready()
	{
		base._Ready();

		boss.RegisterCallback(this);
		// The primary button always passes false; the lethal button passes true only once
		// unlocked.
		mainMenuButton[0].Pressed += () => { StartGamePress (false); };

		SetupPrimaryGameModeButton();
		SetupMaybeGameComplete();

		mainMenuButton[1].Pressed += () => 
		{ 
			if (!LETHAL_MODE_UNLOCKED) return;
			StartGamePress(true);
		};

		mainMenuButton[2].Pressed += () => { SettingsManager.OpenSettings(); };

		buttonHoverState = new bool[mainMenuButton.Length];

		idleonButton.Pressed += () => 
		{
			// While the link buttons are sliding away after a start press, this button can only
			// close the window.
			if (linkExit < LINK_EXIT_DURATION) crossoverWindow.Close();
			else												crossoverWindow.Toggle();
		};

		AudioManager.QueueMusic(MusicIndex.MUSIC_BOILER);
		// The boss starts black and is brightened by the reveal block in _Process.
		boss.Modulate = new Color(0, 0, 0, 1f);
		// The static ReturnToMenu and OnClearAllData act through this reference.
		instance = this;
	}

	void StartGamePress(bool isLethalModeGame)
	{
		// Switching between modes frees any existing game instance before the other mode's save
		// data is loaded.
		if (PlayerDataManager.IsCurrentSaveLethalMode () != isLethalModeGame)
		{
			MaybeClearGame();
		}

		PlayerDataManager.SetDataForGame(isLethalModeGame);

		if (!isLethalModeGame)
		{
			if (PlayerDataManager.Global_GetNewGamePlus() > 1)
				AchievementManager.UnlockAchievement(Achievement.COMPLETE_NG_PLUS);
		}

		chainController.Exit();

		// A started save skips the intro through StartGame(false). A new save waits for the boss
		// start sequence instead.
		if (PlayerDataManager.IsGameStarted()) 
		{
			StartGame(false);
			boss.Continue();
		}
		else
		{
			boss.QueueStart();
		}

		// Resetting to 0 starts the link-button slide-out in _Process.
		linkExit = 0;
		crossoverWindow.Close();
	}

	public override void _Process(double delta)
	{
		//MAIN MENU LOADING
		if (loadingTimer < LOADING_EXIT_DURATION)
		{
			loadingTimer += (float)delta;
			float ratio = loadingTimer / LOADING_EXIT_DURATION;

			if (ratio >= 1)
			{
				ratio = 1;
				loadingGroup.QueueFree();
				boss.StartPlaying();
			}
			else if (ratio < 0)
				ratio = 0;

			if (!sceneLoadStarted && ratio > 0)
			{
				ResourceLoader.LoadThreadedRequest(MAIN_SCENE_PATH);
				sceneLoadStarted = true;
			}

			loadingLayerBg.SelfModulate = new Color(1, 1, 1, 1 - ratio);
			// Squaring the ratio eases the layers out. At ratio 0.5, layer 1 sits at (-108, -40).
			loadingLayer1.Position = new Vector2(-432, -160) * ratio * ratio;
			loadingLayer2.Position = new Vector2(0, 90) + new Vector2(287, 293) * ratio * ratio;
		}

		//MAIN MENU REVEAL
		if (revealTimer < TOTAL_REVEAL)
		{
			revealTimer += (float)delta;
			// The fade begins 1.6 s in and completes 2 s later, at 3.6 s.
			float ratio = Utils.smoothstep(0f, 1f, (revealTimer - REVEAL_DELAY) / REVEAL_DURATION);

			if (ratio > 0.7) chainController.Enter();
			if (ratio > 1) ratio = 1;

			boss.Modulate = new (ratio, ratio, ratio, 1f);
		}


		//MAIN MENU ITEMS
		if (linkButtonGroup.Visible && linkExit < LINK_EXIT_DURATION)
		{
			linkExit += (float)delta;
			float ratio = linkExit / LINK_EXIT_DURATION;
			if (ratio > 1.0f) linkButtonGroup.Hide();
			// Moves from x=-112 toward 10 with a cubic ease-in, and the group is hidden once the
			// ratio passes 1.
			linkButtonGroup.Position = new (Utils.easeInCube(-112, 10, ratio), linkButtonGroup.Position.Y);
		}


		//ENTERING GAME STUFF
		if (miniZoom)
		{
			miniTimer += (float)delta;
			float zoom = 1 + Utils.smoothstep(0, 0.5f, miniTimer / MINI_ZOOM_IN_DURATION);
			// Once miniTimer passes 7.2, the zoom eases from +0.5 back to 0 over the last second,
			// leaving the scale at 1 by 8.2.
			if (miniTimer > MINI_ZOOM_TOTAL_DURATION - MINI_ZOOM_OUT_DURATION) zoom = 1 + Utils.smoothstep(0.5f, 0, (miniTimer - (MINI_ZOOM_TOTAL_DURATION - MINI_ZOOM_OUT_DURATION)) / MINI_ZOOM_OUT_DURATION);
			bigModePivot.Scale = new Vector2(zoom, zoom);

			if (miniTimer > MINI_ZOOM_TOTAL_DURATION)
				miniZoom = false;
		}

		if (startZoom)
		{
			zoomTimer += (float)delta;
			// The input is (t/3)², so at t=1.5 it is 0.25 and at t=3 the scale reaches 2.
			// StartGame(true) follows after 3.25 s.
			float zoom = (1 + Utils.smoothstep(0, 1, zoomTimer / 3 * zoomTimer / 3));
			bigModePivot.Scale = new Vector2(zoom, zoom);

			if (zoomTimer > 3.25f && !startExiting) 
			{
				startZoom = false; 
				StartGame(true); 
			}
		}

		if (startExiting)
		{
			exitTimer += (float)delta;
			// The slide takes 5 s after a delay of 5 × exitDelay. For the intro, val is 0 at 2.5 s
			// and 1 at 7.5 s; otherwise the slide starts after 0.25 s.
			float val = (exitTimer / 5f) - exitDelay;
			menuWorld.Position = new Vector2 (Utils.smoothstep(0, -1920, val), 0);

			if (exitScaleUp && val > 0)
			{
				// The scale grows from 1 to 2 during the slide, and the shader follows as 1/zoom.
				// At val 0.5, scaleLeft is 0.667 and yOffsetLeft is 0.333.
				float zoom = 1 + val;
				bigModePivot.Scale = new (zoom, zoom);
				(this.roomTransitionSegment.Material as ShaderMaterial).SetShaderParameter("scaleLeft",  1f/zoom);
				(this.roomTransitionSegment.Material as ShaderMaterial).SetShaderParameter("yOffsetLeft", 1f - 1f/zoom);
			}
			if (val > 1) 
			{
				startExiting = false;
				CompleteMove();
			}
		}

		if (returningToMenu)
		{
			returnTimer += (float)delta;
			float val = returnTimer / RETURN_DURATION;
			menuWorld.Position = new Vector2 (Utils.smoothstep(-1920, 0, val), 0);
			// At 55% of the return, which is 1.1 s, the game instance is freed once, guarded by
			// returnBeenHalfway.
			if (!returnBeenHalfway && val > 0.55)
			{
				returnBeenHalfway = true;
				ReturnToMenuHalfwayClear();
			}
			if (val > 1) 
			{ 
				returningToMenu = false;
				chainController.Enter();
				ON_MAIN_MENU = true;
				ENTERING_GAME = false;
			}
		}	

		//BUTTON HOVER STUFF
		//not using the built in hover signals because this can deal with pretty stuttery mouseover coming from crossing seams
		for (int i = 0; i < mainMenuButton.Length; i++)
		{
			// The lethal button never lights while it is locked.
			bool val = mainMenuButton[i].IsHovered() && isActive (i);
			if (val != buttonHoverState[i])
			{
				buttonHoverState[i] = val;
				// Both texture arrays are indexed by button index, so each must be at least as
				// long as mainMenuButton.
				mainMenuButton[i].GetParent<Sprite2D>().Texture = buttonHoverState[i] ? boardLitTexArray[i] : boardTexArray[i];
			}
		}

		//ACTUAL SCENE LOAD
		if (readyToStartGame)
		{
			if (!mainGameInst)
			{
				// Polls each frame and fetches the scene only after the threaded load reports
				// Loaded. If it is not ready, the spinner holds the start.
				if (mainGameScene == null && 
					ResourceLoader.LoadThreadedGetStatus(MAIN_SCENE_PATH) == ResourceLoader.ThreadLoadStatus.Loaded)
				{
					mainGameScene = ResourceLoader.LoadThreadedGet (MAIN_SCENE_PATH) as PackedScene;
				}

				if (mainGameScene != null)
				{
					mainGameRef = mainGameScene.Instantiate<Node2D>();
					menuWorld.AddChild(mainGameRef);
					// Placed one 1920-wide screen to the right, so sliding menuWorld to -1920
					// brings the game to x=0.
					mainGameRef.Position = new Vector2(1920, 0);
					mainGameInst = true;
					loadingSpinner.StopSpinner ();
				}
				else
				{
					//aka, main game scene has not loaded yet, keep the spinner around and hold the game here
					loadingSpinner.StartSpinner ();
				}
			}
			
			if (mainGameInst)
			{
				readyToStartGame = false;
				startExiting = true;
				exitTimer = 0;
				// If the boss zoom already enlarged the pivot, the shader is pinned to the zoom-2
				// values (1/2 and 1 - 1/2) and the slide does not rescale. Otherwise the slide
				// scales up from 1.
				if (bigModePivot.Scale.X > 1f)
				{
					(this.roomTransitionSegment.Material as ShaderMaterial).SetShaderParameter("scaleLeft",  0.5f);
					(this.roomTransitionSegment.Material as ShaderMaterial).SetShaderParameter("yOffsetLeft", 0.5f);
					exitScaleUp = false;
				}
				else
				{
					(this.roomTransitionSegment.Material as ShaderMaterial).SetShaderParameter("scaleLeft", 1);
					(this.roomTransitionSegment.Material as ShaderMaterial).SetShaderParameter("yOffsetLeft", 0);
					exitScaleUp = true;
				}
			}
		}
	}

	bool isActive (int i)
	{
		// Only index 1 is gated, by the lethal-mode unlock.
		return i != 1 || LETHAL_MODE_UNLOCKED;
	}

	internal void CutsceneStart()
	{
		miniZoom = true;
		miniTimer = MINI_START;
	}

	internal void StartZoom ()
	{
		startZoom = true;
		zoomTimer = 0;
	}

	internal void StartGame (bool isIntro)
	{
		readyToStartGame = true;
		// Delays of 0.5 or 0.05 become slide delays of 2.5 s or 0.25 s through the ×5 in _Process.
		exitDelay = isIntro ? 500f/1000f : 50f/1000f;
		
		if (isIntro)
		{
			//Ok, let our Intro Manager know this specific save file does need to play an intro
			IntroManager.INTRO_MODE = true;
			PlayerDataManager.ClearIntroData(); 
		}

		ENTERING_GAME = true;
	}

	void CompleteMove()
	{
		AchievementManager.OnGameLoaded();

		if (IntroManager.INTRO_MODE)
		{
			AudioManager.ClearMusic();
			DartsIntroExitCoordinator.StartIntro();
		}
		else
		{
			ON_MAIN_MENU = false;
			SettingsManager.PlayCurrentMusic();
			IntroManager.StartGameNoIntro();
		}

		bigModePivot		.Visible = false;
		roomTransitionSegment.Visible = false;

		// ReturnToMenu re-adds the boss to the pivot, so these two steps must stay paired.
		bigModePivot.RemoveChild(this.boss);
	}

	internal static void ReturnToMenu()
	{
		if (instance == null)
			return;

		instance.returningToMenu 			= true;
		instance.returnTimer 				= 0;
		instance.returnBeenHalfway = false;

		// Undoes the scale and shader values the exit slide may have left behind.
		instance.bigModePivot.Scale = new (1, 1);		
		(instance.roomTransitionSegment.Material as ShaderMaterial).SetShaderParameter("scaleLeft", 1);
		(instance.roomTransitionSegment.Material as ShaderMaterial).SetShaderParameter("yOffsetLeft", 0);

		AudioManager.QueueMusic(MusicIndex.MUSIC_BOILER);

		instance.bigModePivot.AddChild(instance.boss);
		instance.boss.Position = new Vector2 (-960, -540);
		instance.boss.Reset();

		instance.bigModePivot.Visible 				= true;
		instance.roomTransitionSegment.Visible 		= true;

		// Parks the link buttons at their start x and keeps the slide block idle.
		instance.linkExit = LINK_EXIT_DURATION;
		instance.linkButtonGroup.Position = new Vector2(-112, instance.linkButtonGroup.Position.Y);

		instance.SetupMaybeGameComplete();
		instance.SetupPrimaryGameModeButton();
	}

	internal static void OnClearAllData()
	{
		instance.SetupMaybeGameComplete();
		instance.SetupPrimaryGameModeButton();
	}

	internal void ReturnToMenuHalfwayClear ()
	{
		MaybeClearGame();
	}

	void MaybeClearGame ()
	{
		// Without a game instance this does nothing, so both StartGamePress and the return path
		// can call it.
		if (mainGameInst)
		{
			mainGameInst = false;
			mainGameRef.QueueFree ();

			//My own internal clear, clean up any dangling instanced objects, since our main game scene instance does not
			UpgradeButton.Clear();
			DartModeControl.Clear();
			SetManager.Clear();
			BucketReservation.Clear();
			// -1 is written here as the current-world value once the game is gone.
			WorldController.CURRENT_WORLD = -1;
		}
	}

	void SetupPrimaryGameModeButton ()
	{
		// A started game takes priority over a completed one, and a new game is the fallback. The
		// strings are label keys.
		primaryGameModeTitle.Text = PlayerDataManager.Global_IsMainGameStarted() ? 
																	"MAIN_MENU_CONTINUE_GAME" :
										PlayerDataManager.Global_IsMainGameComplete() ? 
																	"MAIN_MENU_NG_PLUS" : 
																	"MAIN_MENU_NEW_GAME";
	}

	void SetupMaybeGameComplete ()
	{
		if (PlayerDataManager.Global_IsMainGameComplete())
		{
			linkButtonGroup.Show();
			LETHAL_MODE_UNLOCKED = true;
			lethalModeTitle.SelfModulate = Utils.DEFAULT_COLOR;
			lethalModeDesc.Text = "MAIN_MENU_LM_UNLOCKED_SUB";
			lethalModeLock.Hide();

			int playerNGPlusLevel = (int)PlayerDataManager.Global_GetNewGamePlus ();
			// The NG+ level is clamped to 1..Length-1, leaving index 0 for an incomplete game.
			// With 4 textures, level 0 shows index 1 and level 9 shows index 3.
			this.titleCardDisplay.Texture = titleCardTex[Utils.clampI(playerNGPlusLevel, 1, titleCardTex.Length - 1)];

			SetupPrimaryGameModeButton();
		}
		else 
		{
			this.titleCardDisplay.Texture = titleCardTex[0];
			LETHAL_MODE_UNLOCKED = false;
			lethalModeTitle.SelfModulate = Utils.INACTIVE_GREY_COLOR;
			lethalModeDesc.Text = "MAIN_MENU_LM_LOCKED_SUB";
			lethalModeLock.Show();
			linkButtonGroup.Hide();
		}
	}
}
