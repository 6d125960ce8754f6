/*
 * Runs a timed boss mode in which darts damage a skull whose HP grows with each defeat, driven
 * frame by frame through OnUpdate from UpdateCoordinatorNode. activate starts a round: it reads
 * the duration, knocks stuck darts off, begins well rested and calls SetupSkull. DoDamage lowers
 * HP and, on a kill, adds a skeleton, fades a frozen copy of the skull and rebuilds a stronger
 * one. When the frame countdown ends, complete starts a cooldown on the activation button. Outside
 * the mode, OnUpdate counts that cooldown down instead.
 */
using Godot;
using System;
using System.Text.Json;

#pragma warning disable 1591

public partial class ShadowRealmManager : Node, LoopListener
{
 	[Export]
	public BaseButton activationButton;

	[Export]
	public Godot.Control[] buttonUi;

	[Export]
	public SpriteNumberControlNode buttonUiSkeleLabel;

	[Export]
	public SpriteNumberControlNode buttonUiMuliLabel;

	[Export]
	public Godot.Control[] buttonTimerUi;

	[Export]
	public Godot.Label buttonTimerLabel;

	[Export]
	public CanvasItem shadowRealmUi;

	[Export]
	public Godot.Label timeLeftDisplay;

	[Export]
	public Godot.Label levelDisplay;

	[Export]
	public Godot.Label dpsDisplay;

	[Export]
	public Godot.TextureRect dmgBlock;

	[Export]
	public SpriteNumberControlNode displayCurrentHp;

	[Export]
	public SpriteNumberControlNode displayMaxHp;

	[Export]
	public AnimatedSprite2D skullTarget;

	[Export]
	public Sprite2D destroySkullTarget;

	[Export]
	public Node2D regularTarget;

	[Export]
	public StuckDartPoolNode stuckDartPoolNode;

	[Export]
	public PackedScene winPopup;

	int timeLeft;
	long lastFrame;

	long poison = 0;

	//UI stuff
	int cooldownLeft;

	/// <summary>
	/// 30 * 600 = 18000 frames, which is ten minutes at the 30 frame rate.
	/// </summary>
	const int COOLDOWN_DURATION = FRAMES_PER_SECOND * 600;

	const float SKULL_OFFSET_X = 140;
	const int SKULL_MOVE_FRAMES = 12;
	float skullTargetFrames;

	/// <summary>
	/// 12 * 0.75 = 9 frames of fade for the destroyed skull.
	/// </summary>
	const float DESTROY_FRAMES = SKULL_MOVE_FRAMES * 0.75f;
	float destroyFrames;

	double dpsDmgTotal = 0;
	int dpsFrames = 0;
	const int FRAMES_PER_SECOND = 30;
	int dpsFramesUntilUpdate = 0;
	const int FRAMES_PER_UPDATE = 15;

	const double DPS_MULTI = 2;

	//for well rested
	public int activeMarks = 0;

	const int EXIT_FRAMES = 50;

	public override void _Ready()
	{
		UpdateCoordinatorNode.instance.AddListener(this);
		activationButton.Pressed += DartModeControl.ActivateShadowMode;

		DartModeControl.shadowRealmManager = this;

		// Hides the mode visuals so the scene starts with only the regular target; the button UI
		// is hidden below and shown again by OnUpdate once the upgrade is owned.
		deactivte();
		cooldownLeft = 0;

		UpdateButtonReadout();

		//hide ui
		for (int i = 0; i < buttonUi.Length; i++) buttonUi[i].Hide();

		for (int i = 0; i < buttonTimerUi.Length; i++) buttonTimerUi[i].Hide();

		displayCurrentHp.UpdateValue(CurrencyManager.GetBigIntForDisplay(skullHp));
		displayMaxHp.UpdateValue(CurrencyManager.GetBigIntForDisplay(maxSkullHp));
	}

	public override void _ExitTree()
	{
		UpdateCoordinatorNode.instance.RemoveListener(this);
	}

	public void setButtonVis(bool vis) {
		for (int i = 0; i < buttonUi.Length; i++) buttonUi[i].Visible = vis;
	}



	public void activate() {
		// The attribute is in seconds; for example 20 becomes 600 frames, shown as Ceil(600 / 30)
		// = 20.
		timeLeft = (int)(PlayerDataManager.GetAttribute(AttributeIndex.DARTS_SHADOW_REALM_DURATION) * FRAMES_PER_SECOND);
		timeLeftDisplay.Text = Mathf.Ceil(timeLeft / (float)FRAMES_PER_SECOND).ToString();
		timeLeftDisplay.SelfModulate = Utils.DEFAULT_COLOR; //reset some fades

		//knock off darts
		stuckDartPoolNode.KnockAll(lastFrame);

		//start well rested
		activeMarks = WellRestedManager.instance.StartShadowRealm();

		//enable skull
		SetupSkull();

		//disable ui
		for (int i = 0; i < buttonUi.Length; i++) buttonUi[i].Hide();

		//enable small ui
		shadowRealmUi.Show();
		regularTarget.Hide();

		destroyFrames = 0;

		//dps
		dpsDmgTotal = 0;
		// Starts at 1 rather than 0 so the first DPS division never divides by zero.
		dpsFrames = 1;
		dpsFramesUntilUpdate = FRAMES_PER_UPDATE;
		dpsDisplay.Text = "DPS: 0";

		poison = 0;

		AudioManager.PlayAudio(Sfx.DARTS_SR_START);
	}

	public void deactivte()
	{
		shadowRealmUi.Hide();
		regularTarget.Show();
		((CanvasItem)regularTarget).Modulate = Utils.DEFAULT_COLOR;
		skullTarget.Hide();
		destroySkullTarget.Hide();
	}

	private void complete() {
		// The cooldown only counts down in OnUpdate's non-mode branch, and only while the button
		// stays disabled.
		cooldownLeft = COOLDOWN_DURATION;
		activationButton.Disabled = true;


		for (int i = 0; i < buttonTimerUi.Length; i++) buttonTimerUi[i].Show();
		buttonTimerLabel.Text = Mathf.CeilToInt(cooldownLeft / (float)FRAMES_PER_SECOND).ToString();

		UpdateButtonReadout();

		DartModeControl.DeactivateModes();

		//clean up well rested
		WellRestedManager.instance.ShadowRealmEnded();
		// Cleared after ShadowRealmWinPopupManager-free cleanup so well rested reads no marks
		// between rounds.
		activeMarks = 0;
	}

	public void DoDamage(long damage) {
		skullHp -= damage;
		// skullHp may go below zero here; the kill branch below resets it through SetupSkull
		// before it is displayed.
		SetHpBarPercent(skullHp / (float)maxSkullHp);

		dpsDmgTotal += damage;

		if (skullHp <= 0) {
			PlayerDataManager.AddSkeleton();

			//the boss dies
			destroySkullTarget.Show();
			destroySkullTarget.SelfModulate = new Color(1, 1, 1);
			int frame = skullTarget.Frame;
			string anim = skullTarget.Animation;
			// Copies the skull's current animation frame before SetupSkull restarts the animation,
			// so the fading copy matches what was hit.
			destroySkullTarget.Texture = skullTarget.SpriteFrames.GetFrameTexture(anim, frame);


			destroyFrames = DESTROY_FRAMES;


			//setup skull first to get the up to date numbers
			SetupSkull();

			ShadowRealmWinPopupManager winPopupInstance = winPopup.Instantiate<ShadowRealmWinPopupManager>();
			winPopupInstance.SetMulti(PlayerDataManager.GetSkeletonMulti());

			GetParent().AddChild(winPopupInstance);
			winPopupInstance.Position = new Vector2(256, 245);
			AudioManager.PlayAudio(Sfx.DARTS_SR_DESTROY);

			AchievementManager.UnlockAchievement(Achievement.DEFEAT_SHADOW_MODE);
		}

		displayCurrentHp.UpdateValue(CurrencyManager.GetBigIntForDisplay(skullHp));
	}

	private long skullHp = 50;
	private long maxSkullHp = 50;

	private void SetupSkull() {
		long currentSkeles = PlayerDataManager.GetSkeletons();
		long nextLevel = currentSkeles + 1;

		int spriteIndexPre(){
			
			//based in bosses.ods, we need 0-5!
			return Utils.clampI((int)Math.Min(currentSkeles, 5), 0, 5);
		}

		int spriteIndex = spriteIndexPre();

		string title = Utils.TranslationReplace("BOSS_Name" + spriteIndex, nextLevel - 5);
		levelDisplay.Text = title;

		// Max HP is 1000 * 5^skeletons, so it grows fivefold per defeated boss: 0 skeletons gives
		// 1000, 2 gives 25000. Once the power passes the long range it is held at long.MaxValue.
		double rawMaxHp = Math.Floor(1000 * Math.Pow(5, currentSkeles));
		// The check must come before the cast, since casting an out-of-range double to long gives
		// no usable value; from 23 skeletons on, 1000 * 5^23 already exceeds long.MaxValue.
		maxSkullHp = rawMaxHp >= long.MaxValue ? long.MaxValue : (long)rawMaxHp;
		skullHp = maxSkullHp;
		SetHpBarPercent(1);

		displayMaxHp.UpdateValue(CurrencyManager.GetBigIntForDisplay(maxSkullHp));
		displayCurrentHp.UpdateValue(CurrencyManager.GetBigIntForDisplay(skullHp));

		//start slide the skull out
		skullTarget.Show();
		skullTarget.Position = new Vector2(SKULL_OFFSET_X, 0);
		// Counts 12 frames down to 0 in OnUpdate, which drives the slide-in.
		skullTargetFrames = SKULL_MOVE_FRAMES;

		skullTarget.Play((spriteIndex).ToString());
	}

	public void OnUpdate(long frame, float[] input)
	{
		lastFrame = frame;

		if (DartModeControl.currentMode == DartModeControl.MODE_SR) {
			dpsFrames++;
			dpsFramesUntilUpdate--;
			if (dpsFramesUntilUpdate <= 0) {
				//update dps
				double dps = dpsDmgTotal / (dpsFrames / (float)FRAMES_PER_SECOND);
				dpsDisplay.Text = "DPS: " + Mathf.FloorToInt(dps);

				dpsFramesUntilUpdate = FRAMES_PER_UPDATE;
			}

			// The skull position is only recomputed while it slides in or during the last 50
			// frames, when it slides back out.
			if (skullTargetFrames > 0 || timeLeft < EXIT_FRAMES) {
				//update skull anim
				if (skullTargetFrames > 0) skullTargetFrames --;

				float fade = Utils.clamp((EXIT_FRAMES - (timeLeft-1)) / (float)EXIT_FRAMES, 0, 1); //the -1 is so it fades while the text changes, making it only a single second
				float slideOut = fade * fade * SKULL_OFFSET_X;

				//do time and regular thing
				if (timeLeft < EXIT_FRAMES) {
					timeLeftDisplay.SelfModulate = new Color(1, 1, 1, 1 - fade);
					
					//fade back in after the skull leaves
					float fadeInMulti = Utils.clamp((fade - 0.75f) * 5f, 0f, 1f);
					regularTarget.Modulate = new Color(1, 1, 1, fadeInMulti * fadeInMulti);
					if (fadeInMulti > 0) regularTarget.Show();
				}

				// skullTargetFrames / SKULL_MOVE_FRAMES runs from 1 to 0 over the slide, eased by
				// Utils.smoothstep within 0 to SKULL_OFFSET_X, and the exit slide fade squared
				// times 140 is added on top.
				skullTarget.Position = new Vector2(slideOut + Utils.smoothstep(0, SKULL_OFFSET_X, skullTargetFrames / SKULL_MOVE_FRAMES), 0);
			}

			if (destroyFrames > 0) {
				destroyFrames--;
				// The first decrement gives 8 / 9, so the copy darkens and turns transparent
				// together over nine frames.
				float color = Utils.smoothstep(0, 1, destroyFrames / DESTROY_FRAMES);
				destroySkullTarget.SelfModulate = new Color(color, color, color, color);
			}

			//then after the slide dec frames
			timeLeft--;
			timeLeftDisplay.Text = Mathf.Ceil(timeLeft / (float)FRAMES_PER_SECOND).ToString();
			if (timeLeft <= 0) {
				complete();
			}
		} else {
			//update button ui
			//ugh this is terrible!!!
			if (!activationButton.Visible && DartModeControl.currentMode == DartModeControl.MODE_REG && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsShadowRealm) > 0) {
				for (int i = 0; i < buttonUi.Length; i++) buttonUi[i].Show();
			}

			if (activationButton.Disabled) {
				cooldownLeft--;
				if (cooldownLeft <= 0) {
					activationButton.Disabled = false;

					for (int i = 0; i < buttonTimerUi.Length; i++) buttonTimerUi[i].Hide();
				} else {
					buttonTimerLabel.Text = Mathf.CeilToInt(cooldownLeft / (float)FRAMES_PER_SECOND).ToString();
				}
			}
		}
	} 

	private void UpdateButtonReadout() {
		buttonUiSkeleLabel.UpdateValue(CurrencyManager.GetBigIntForDisplay(PlayerDataManager.GetSkeletons()));
		buttonUiMuliLabel.UpdateValue(NumberFormat.ThreeDigits(PlayerDataManager.GetSkeletonMulti()));
	}

	private void SetHpBarPercent(float hpPercent) {
		// 523 is the full bar width; at 25% HP the damage block is Floor(523 * 0.75) = 392 wide
		// and placed at x = 131, keeping its right edge at 523.
		float newWidth = Mathf.Floor(523 * (1 - hpPercent));
		dmgBlock.Size = new Vector2(newWidth, dmgBlock.Size.Y);
		dmgBlock.Position = new Vector2(523 - newWidth, dmgBlock.Position.Y);
	}


    public void OnDraw(long frame, float part)
    {
    }

    internal void AddPoison(int v)
    {
		poison += v;
    }

    internal double GetPoisonEffect() {
		// Poison is a percentage bonus reset by activate; 25 gives 1.25.
		return 1 + poison / 100.0;
	}
}
