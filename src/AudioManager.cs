/*
 * Plays sound effects and looping background music through one node that stores itself in a static
 * field, so the static methods work from anywhere once _Ready has run. A sound request is an Sfx
 * value that is mapped to an exported AudioStream; for sounds backed by an array, an extra index
 * picks the variant. It then plays on a player taken from a shared pool, and each player returns
 * to the pool when it finishes. Each frame, _Process moves three timed states forward: the fade of
 * the looping scratch sound, the rate cap on gold sounds, and the fade-out and fade-in of music
 * changes. Volume settings combine into one music multiplier and one sfx multiplier.
 */
using Godot;
using System.Collections.Generic;

public partial class AudioManager : Node2D
{
	//AudioStreams
	[Export] AudioStream BODYGUARD_START;
	[Export] AudioStream BODYGUARD_LAND;
	[Export] AudioStream BODYGUARD_AFTER;
	[Export] AudioStream BODYGUARD_PAY;

	[Export] AudioStream DARTS_BREAK_BOTTLE;
	[Export] AudioStream DARTS_BULLSEYE_HIT;
	[Export] AudioStream DARTS_CONSECUTIVE_BULLSEYE;
	[Export] AudioStream DARTS_REGULAR_HIT;
	[Export] AudioStream DARTS_GOLD_SMALL_LAND;
	[Export] AudioStream DARTS_GOLD_SMALL;
	[Export] AudioStream DARTS_GOLD_MED;
	[Export] AudioStream DARTS_GOLD_LARGE;
	[Export] AudioStream DARTS_BEGIN_TRIAL;
	[Export] AudioStream DARTS_BOTTLE_METAL;
	[Export] AudioStream DARTS_MAGIC_RANK_UP;
	[Export] AudioStream DARTS_SR_BOSS_SHIMMER;
	[Export] AudioStream DARTS_SR_HIT;
	[Export] AudioStream DARTS_SR_DESTROY;
	[Export] AudioStream DARTS_SR_START;
	[Export] AudioStream DARTS_TRIAL_OVER_LOSS;
	[Export] AudioStream DARTS_TRIAL_OVER_WIN;
	[Export] AudioStream HELPER_MOUSE;

	[Export] AudioStream GACHA_TRASH_GOOSE;
	[Export] AudioStream GACHA_GOOSE;
	[Export] AudioStream GACHA_COIN;
	/// <summary>
	/// Variants are chosen by the info index given to PlayAudioWithInfo; PlayAudio always picks
	/// element 0.
	/// </summary>
	[Export] AudioStream[] GACHA_NEW;
	[Export] AudioStream GACHA_CLOSE;
	[Export] AudioStream GACHA_OPEN;
	[Export] AudioStream GACHA_PLACE_INVENTORY;
	[Export] AudioStream GACHA_PLACE_PEDESTAL;

	[Export] AudioStream PACHI_PIRATE;
	[Export] AudioStream PACHI_SEAL;
	[Export] AudioStream PACHI_BAR_FILLED;
	[Export] AudioStream PACHI_BALL_BOUNCE;
	[Export] AudioStream PACHI_BUTTON_PRESS;
	[Export] AudioStream[] PACHI_WIN_BUCKET;

	[Export] AudioStream SCRATCH_BLOCK;
	[Export] AudioStream SCRATCH_FROG;
	[Export] AudioStream SCRATCH_FROG_TYPE;
	[Export] AudioStream SCRATCH_JACKPOT_1;
	[Export] AudioStream SCRATCH_JACKPOT_2;
	[Export] AudioStream SCATCH_CASH;
	[Export] AudioStream[] SCRATCH_GEM_FAIL;
	[Export] AudioStream[] SCRATCH_GEM_FIND;
	[Export] AudioStream SCRTACH_GEM_MASTER;
	[Export] AudioStream SCRATCH_B_FAIL;
	[Export] AudioStream SCRATCH_JACKPOT;
	[Export] AudioStream SCRATCH_BLUE_LOSS;
	[Export] AudioStream SCRATCH_BLUE_INSTAWIN;
	[Export] AudioStream SCRATCH_GOOD_SYMBOL;
	[Export] AudioStream SCRATCH_SYMBOL;
	[Export] AudioStream SCRATCH_SCRATCH;
	[Export] AudioStream SCRATCH_START;
	[Export] AudioStream[] SCRATCH_FINISH;

	[Export] AudioStream[] SUSHI_COMBINE;
	[Export] AudioStream SUSHI_COOK;
	[Export] AudioStream SUSHI_FULL_RESET;
	[Export] AudioStream SUSHI_NEW;
	[Export] AudioStream SUSHI_WHEEL_INTRO;
	[Export] AudioStream SUSHI_WHEEL_TICKER;

	[Export] AudioStream UI_SHOP_OPEN;
	[Export] AudioStream UI_BUY_REGULAR;
	[Export] AudioStream UI_BUY_IMPORTANT;
	[Export] AudioStream UI_CANT_AFFORD;
    [Export] AudioStream UI_MAGIC_BUY;
    [Export] AudioStream UI_MAGIC_RESET;
	[Export] AudioStream SCRATCH_TICKET_LVL_UP;
	[Export] AudioStream PACHI_BUCKET_NEW;
	[Export] AudioStream PACHI_PIN_LVL_UP;
	[Export] AudioStream PACHI_VACUUM;
	[Export] AudioStream SUSHI_PERFECTO_YES;
    [Export] AudioStream SUSHI_PERFECTO_NO;
	[Export] AudioStream SUSHI_SHAKER_USED;
	[Export] AudioStream[] SUSHI_WHEEL_PRIZE;
	[Export] AudioStream UI_BUY_MAX_LEVEL;

	[Export] AudioStream BOILER_BLOWTORCH;
	[Export] AudioStream BOILER_CHAIN_PULL;
	[Export] AudioStream BOILER_CUTSCENE_START;
	[Export] AudioStream BOILER_EXIT;
	[Export] AudioStream BOILER_PUPPET_THROW_IMPACT;
	[Export] AudioStream BOILER_WHEEL_SPIN;
	[Export] AudioStream BOILER_BOX_PICKUP;
	[Export] AudioStream BOILER_PHONE_RING;
	[Export] AudioStream BOILER_PHONE_MUMBLE;
	[Export] AudioStream BOILER_PHONE_THROW;

	[Export] AudioStream INTRO_CRAWL;
	[Export] AudioStream INTRO_LAND;
	[Export] AudioStream INTRO_DART_PICKUP;
	[Export] AudioStream RAT_FLIP;
	[Export] AudioStream RAT_FOOTSTEP;
	[Export] AudioStream RAT_HIGHFIVE;
	[Export] AudioStream RAT_TURRET_DROP;
	[Export] AudioStream RAT_TURRET_PICKUP;
	[Export] AudioStream DARTS_EXIT_SPIN;
	[Export] AudioStream[] EXIT_FOOTSTEP;
	[Export] AudioStream EXIT_FOOTSTEP_CELEBRATION;
	[Export] AudioStream EXIT_FOOTSTEP_FALL;
	[Export] AudioStream EXIT_CRAWL;
    [Export] AudioStream UI_OPEN_SETTINGS;
    [Export] AudioStream UI_CLOSE_SETTINGS;
    [Export] AudioStream END_ENEMY_HIT;
    [Export] AudioStream END_ENEMY_DESTROY;

	[Export] AudioStream MUSIC_BOILER;
	[Export] AudioStream MUSIC_DARTS;
	[Export] AudioStream MUSIC_SCRATCH;
	[Export] AudioStream MUSIC_PACHI;
	[Export] AudioStream MUSIC_SUSHI;
	[Export] AudioStream MUSIC_GACHA;
	[Export] AudioStream MUSIC_ENDGAME;

	/// <summary>
	/// Set in _Ready. The static methods dereference it, so calling them before _Ready throws a
	/// NullReferenceException.
	/// </summary>
	private static AudioManager instance;

	//audio stuff
	private static List<AudioStreamPlayer> audioPool = [];
	/// <summary>
	/// A single player that loops for the whole session; only its volume changes to make scratching
	/// audible or silent.
	/// </summary>
	private static AudioStreamPlayer scratchPlayer;
	/// <summary>
	/// Seconds left in the current 50 ms gold-sound window; counted down in _Process.
	/// </summary>
	private static float goldSfxCooldown = 50f / 1000f;
	/// <summary>
	/// How many gold sounds may still start in the current window. GetGoldPlayer refuses a player
	/// once this reaches zero.
	/// </summary>
	private static float goldSfxLeft = 5;
	private static bool isScratching;
	/// <summary>
	/// Linear scratch loudness before the sfx setting is applied. It stays between 0 and 0.8 and
	/// starts at 0, so the loop is silent until scratching begins.
	/// </summary>
	private float currentScratchVolume;

	// constants
	private const int MAX_GOLD_SFX_PER_INTERVAL = 5;
    /// <summary>
    /// Window length for the gold-sound cap: at most MAX_GOLD_SFX_PER_INTERVAL starts per 50 ms.
    /// </summary>
    private const float GOLD_SFX_COOLDOWN = 50f / 1000f;

	//music
	private AudioStreamPlayer musicPlayer;
	/// <summary>
	/// Stream waiting for the current music to fade to zero; it is swapped in when the mix reaches
	/// 0.
	/// </summary>
	private AudioStream queuedMusic;
	/// <summary>
	/// While true, music fades out and stays at zero volume instead of fading back in.
	/// </summary>
	private bool clearMusic;
	/// <summary>
	/// Fade factor from 0 to 1 multiplied into the music volume. It is static, but it is only
	/// changed through the instance's _Process.
	/// </summary>
	private static float musicMixValue = 0;
    /// <summary>
    /// Seconds for a full fade in one direction. Switching tracks from full volume takes about 1 s
    /// down plus 1 s up.
    /// </summary>
    private const float MUSIC_CHANGE_DURATION = 1f;

	//music/sfx volume settings
	static float[] volumeSettings = [1,1,1];
	static float musicVolume = 1;
	static float sfxVolume = 1;
	

    /// <summary>
    /// Builds the two long-lived players as children of this node. Pooled sfx players are created
    /// later, on demand.
    /// </summary>
    public override void _Ready()
    {
		instance = this;
		//scratch sfx looping setup
		scratchPlayer = new AudioStreamPlayer();
		scratchPlayer.Stream = SCRATCH_SCRATCH;
		// Restarting on Finished makes the scratch sound loop. Each repeat gets a random pitch
		// from 0.9 to 1.1, because Randf in 0..1 minus 0.5, times 0.2, gives -0.1..0.1.
		scratchPlayer.Finished += () =>
		{
			scratchPlayer.Play();
			scratchPlayer.PitchScale = 1+ (GD.Randf()-0.5f)*0.2f;
		};
		instance.AddChild(scratchPlayer);
		scratchPlayer.VolumeLinear = currentScratchVolume;
		// Starts at zero volume so the loop is always running and SetScratch only has to change
		// loudness.
		scratchPlayer.Play();

		//music
		musicPlayer = new AudioStreamPlayer();
		musicPlayer.Stream = null;
		// Restarting on Finished loops whatever track is currently assigned.
		musicPlayer.Finished += () =>
		{
			musicPlayer.Play();
		};
		instance.AddChild(musicPlayer);
    }

    /// <summary>
    /// Runs every frame and is the only place where fades progress. Scratch volume, the gold
    /// allowance and the music mix all depend on it.
    /// </summary>
    public override void _Process(double delta)
    {
		// Rises at 15 per second while scratching and falls at 5 per second otherwise. At 60 fps
		// (delta ≈ 0.0167) the rise is 0.25 per frame, so it reaches 0.8 in 4 frames; falling from
		// 0.8 takes 0.16 s. The bounds 0 and 0.8 are then passed to Utils.clamp.
		currentScratchVolume += 5 * (float)delta * (isScratching ? 3 : -1);
		currentScratchVolume = Utils.clamp(currentScratchVolume, 0, 0.8f);
		// Reapplied every frame, so a change to sfxVolume reaches the scratch loop on the next
		// frame.
		scratchPlayer.VolumeLinear = currentScratchVolume * sfxVolume;
		

		goldSfxCooldown -= (float)delta;
		if (goldSfxCooldown <= 0)
		{
			// The window is reset to its full length rather than carrying over the overshoot, and
			// the allowance is refilled to 5.
			goldSfxCooldown = GOLD_SFX_COOLDOWN;
			goldSfxLeft = MAX_GOLD_SFX_PER_INTERVAL;
		}

		// A pending track or a clear request takes the fade-out path. With clearMusic the mix
		// holds at 0 and the track keeps playing silently.
		if (queuedMusic != null || clearMusic)
		{
			musicMixValue -= (float)delta/MUSIC_CHANGE_DURATION;
			if (musicMixValue <= 0)
			{
				musicMixValue = 0;
				// The swap waits until the old track is silent. Clearing queuedMusic afterward
				// sends the next frame to the fade-in branch.
				if (queuedMusic != null)
				{
					musicPlayer.Stream = queuedMusic;
					musicPlayer.Play();
					queuedMusic = null;
				}
			}
			musicPlayer.VolumeLinear = musicVolume * musicMixValue;
		}
		else
		{
			// Fades up only while below 1. At full mix, volume changes reach the music player
			// through SetVolume instead.
			if (musicMixValue < 1)
			{
				musicMixValue += (float)delta/MUSIC_CHANGE_DURATION;
				if (musicMixValue > 1)
				{
					musicMixValue = 1;
				}
				musicPlayer.VolumeLinear = musicVolume * musicMixValue;
			}
		}
    }

	/// <summary>
	/// Called from each pooled player's Finished handler, so a player becomes reusable only after
	/// its sound ends.
	/// </summary>
	private static void ReturnToPool(AudioStreamPlayer player, List<AudioStreamPlayer> pool)
	{
		pool.Add(player);
	}

	/// <summary>
	/// The new player is handed straight to the caller, not placed in the pool. The Finished hook
	/// adds it to the pool later, so the pool grows to the largest number of sounds playing at
	/// once.
	/// </summary>
	private static AudioStreamPlayer CreateBasicPlayer(List<AudioStreamPlayer> pool)
	{
		AudioStreamPlayer newPlayer = new AudioStreamPlayer();
		instance.AddChild(newPlayer);
		newPlayer.Finished += () => { ReturnToPool(newPlayer, pool); };
		return newPlayer;
	}

	/// <summary>
	/// Takes from the end of the list, which makes the pool last-in first-out and removal constant
	/// time.
	/// </summary>
	private static AudioStreamPlayer GetFromPoolOrCreate()
	{
		int lastIndex = audioPool.Count-1;
		if (lastIndex < 0) return CreateBasicPlayer(audioPool);
		
		AudioStreamPlayer streamPlayer = audioPool[lastIndex];
		audioPool.RemoveAt(lastIndex);
		return streamPlayer;
	}

	/// <summary>
	/// Returns null once the gold allowance for the current window is spent; PlayInternal then
	/// drops the sound.
	/// </summary>
	private static AudioStreamPlayer GetGoldPlayer()
	{
		int lastIndex = audioPool.Count-1;
		if (goldSfxLeft <= 0) return null;

		if (lastIndex < 0) return CreateBasicPlayer(audioPool);
		
		AudioStreamPlayer streamPlayer = audioPool[lastIndex];
		audioPool.RemoveAt(lastIndex);
		goldSfxLeft --;

		return streamPlayer;
	}

	internal AudioStream GetAudioStream(Sfx type, int maybeInfo)
	{
        // Unmatched values and exports left unassigned both give null, which the Play methods
        // report as unknown. For array-backed sounds, maybeInfo is passed through Utils.clampI
        // with 0 and Length-1 before indexing.
        return type switch
        {
            Sfx.BODYGUARD_START => BODYGUARD_START,
            Sfx.BODYGUARD_LAND => BODYGUARD_LAND,
            Sfx.BODYGUARD_AFTER => BODYGUARD_AFTER,
            Sfx.BODYGUARD_PAY => BODYGUARD_PAY,
            Sfx.DARTS_BREAK_BOTTLE => DARTS_BREAK_BOTTLE,
            Sfx.DARTS_BULLSEYE_HIT => DARTS_BULLSEYE_HIT,
            Sfx.DARTS_CONSECUTIVE_BULLSEYE => DARTS_CONSECUTIVE_BULLSEYE,
            Sfx.DARTS_REGULAR_HIT => DARTS_REGULAR_HIT,
            Sfx.DARTS_GOLD_SMALL_LAND => DARTS_GOLD_SMALL_LAND,
            Sfx.DARTS_GOLD_SMALL => DARTS_GOLD_SMALL,
            Sfx.DARTS_GOLD_MED => DARTS_GOLD_MED,
            Sfx.DARTS_GOLD_LARGE => DARTS_GOLD_LARGE,
            Sfx.DARTS_BEGIN_TRIAL => DARTS_BEGIN_TRIAL,
            Sfx.DARTS_BOTTLE_METAL => DARTS_BOTTLE_METAL,
            Sfx.DARTS_MAGIC_RANK_UP => DARTS_MAGIC_RANK_UP,
            Sfx.DARTS_SR_BOSS_SHIMMER => DARTS_SR_BOSS_SHIMMER,
            Sfx.DARTS_SR_HIT => DARTS_SR_HIT,
            Sfx.DARTS_SR_DESTROY => DARTS_SR_DESTROY,
            Sfx.DARTS_SR_START => DARTS_SR_START,
            Sfx.DARTS_TRIAL_OVER_LOSS => DARTS_TRIAL_OVER_LOSS,
            Sfx.DARTS_TRIAL_OVER_WIN => DARTS_TRIAL_OVER_WIN,
            Sfx.HELPER_MOUSE => HELPER_MOUSE,
            Sfx.GACHA_TRASH_GOOSE => GACHA_TRASH_GOOSE,
            Sfx.GACHA_GOOSE => GACHA_GOOSE,
            Sfx.GACHA_COIN => GACHA_COIN,
            Sfx.GACHA_NEW => GACHA_NEW[Utils.clampI(maybeInfo, 0, GACHA_NEW.Length-1)],
            Sfx.GACHA_CLOSE => GACHA_CLOSE,
            Sfx.GACHA_OPEN => GACHA_OPEN,
            Sfx.GACHA_PLACE_INVENTORY => GACHA_PLACE_INVENTORY,
            Sfx.GACHA_PLACE_PEDESTAL => GACHA_PLACE_PEDESTAL,
            Sfx.PACHI_PIRATE => PACHI_PIRATE,
            Sfx.PACHI_SEAL => PACHI_SEAL,
            Sfx.PACHI_BAR_FILLED => PACHI_BAR_FILLED,
            Sfx.PACHI_BALL_BOUNCE => PACHI_BALL_BOUNCE,
            Sfx.PACHI_BUTTON_PRESS => PACHI_BUTTON_PRESS,
            Sfx.PACHI_WIN_BUCKET => PACHI_WIN_BUCKET[Utils.clampI(maybeInfo, 0, PACHI_WIN_BUCKET.Length-1)],
            Sfx.SCATCH_CASH => SCATCH_CASH,
            Sfx.SCRATCH_BLOCK => SCRATCH_BLOCK,
            Sfx.SCRATCH_FROG => SCRATCH_FROG,
            Sfx.SCRATCH_FROG_TYPE => SCRATCH_FROG_TYPE,
            Sfx.SCRATCH_JACKPOT_1 => SCRATCH_JACKPOT_1,
            Sfx.SCRATCH_JACKPOT_2 => SCRATCH_JACKPOT_2,
            Sfx.SCRATCH_GEM_FAIL => SCRATCH_GEM_FAIL[Utils.clampI(maybeInfo, 0, SCRATCH_GEM_FAIL.Length-1)],
            Sfx.SCRATCH_GEM_FIND => SCRATCH_GEM_FIND[Utils.clampI(maybeInfo, 0, SCRATCH_GEM_FIND.Length-1)],
            Sfx.SCRTACH_GEM_MASTER => SCRTACH_GEM_MASTER,
            Sfx.SCRATCH_B_FAIL => SCRATCH_B_FAIL,
            Sfx.SCRATCH_JACKPOT_WIN => SCRATCH_JACKPOT,
            Sfx.SCRATCH_BLUE_LOSS => SCRATCH_BLUE_LOSS,
            Sfx.SCRATCH_BLUE_INSTAWIN => SCRATCH_BLUE_INSTAWIN,
            Sfx.SCRATCH_GOOD_SYMBOL => SCRATCH_GOOD_SYMBOL,
            Sfx.SCRATCH_SYMBOL => SCRATCH_SYMBOL,
            Sfx.SCRATCH_SCRATCH => SCRATCH_SCRATCH,
            Sfx.SCRATCH_START => SCRATCH_START,
            Sfx.SCRATCH_FINISH => SCRATCH_FINISH[Utils.clampI(maybeInfo, 0, SCRATCH_FINISH.Length-1)],
            Sfx.SUSHI_COMBINE => SUSHI_COMBINE[Utils.clampI(maybeInfo, 0, SUSHI_COMBINE.Length-1)],
            Sfx.SUSHI_COOK => SUSHI_COOK,
            Sfx.SUSHI_FULL_RESET => SUSHI_FULL_RESET,
            Sfx.SUSHI_NEW => SUSHI_NEW,
            Sfx.SUSHI_WHEEL_INTRO => SUSHI_WHEEL_INTRO,
            Sfx.SUSHI_WHEEL_TICKER => SUSHI_WHEEL_TICKER,
            Sfx.UI_SHOP_OPEN => UI_SHOP_OPEN,
            Sfx.UI_BUY_REGULAR => UI_BUY_REGULAR,
            Sfx.UI_BUY_IMPORTANT => UI_BUY_IMPORTANT,
            Sfx.UI_CANT_AFFORD => UI_CANT_AFFORD,
            Sfx.UI_MAGIC_BUY => UI_MAGIC_BUY,
            Sfx.UI_MAGIC_RESET => UI_MAGIC_RESET,
            Sfx.SCRATCH_TICKET_LVL_UP => SCRATCH_TICKET_LVL_UP,
            Sfx.PACHI_BUCKET_NEW => PACHI_BUCKET_NEW,
            Sfx.PACHI_PIN_LVL_UP => PACHI_PIN_LVL_UP,
            Sfx.PACHI_VACUUM => PACHI_VACUUM,
            Sfx.SUSHI_PERFECTO_YES => SUSHI_PERFECTO_YES,
            Sfx.SUSHI_PERFECTO_NO => SUSHI_PERFECTO_NO,
            Sfx.SUSHI_SHAKER_USED => SUSHI_SHAKER_USED,
            Sfx.SUSHI_WHEEL_PRIZE => SUSHI_WHEEL_PRIZE[Utils.clampI(maybeInfo, 0, SUSHI_WHEEL_PRIZE.Length-1)],
            Sfx.UI_BUY_MAX_LEVEL => UI_BUY_MAX_LEVEL,
            Sfx.BOILER_BLOWTORCH => BOILER_BLOWTORCH,
            Sfx.BOILER_CHAIN_PULL => BOILER_CHAIN_PULL,
            Sfx.BOILER_CUTSCENE_START => BOILER_CUTSCENE_START,
            Sfx.BOILER_EXIT => BOILER_EXIT,
            Sfx.BOILER_PUPPET_THROW_IMPACT => BOILER_PUPPET_THROW_IMPACT,
            Sfx.BOILER_WHEEL_SPIN => BOILER_WHEEL_SPIN,
            Sfx.BOILER_BOX_PICKUP => BOILER_BOX_PICKUP,
            Sfx.BOILER_PHONE_RING => BOILER_PHONE_RING,
            Sfx.BOILER_PHONE_MUMBLE => BOILER_PHONE_MUMBLE,
            Sfx.BOILER_PHONE_THROW => BOILER_PHONE_THROW,
            Sfx.INTRO_CRAWL => INTRO_CRAWL,
            Sfx.INTRO_LAND => INTRO_LAND,
            Sfx.INTRO_DART_PICKUP => INTRO_DART_PICKUP,
            Sfx.RAT_FLIP => RAT_FLIP,
            Sfx.RAT_FOOTSTEP => RAT_FOOTSTEP,
            Sfx.RAT_HIGHFIVE => RAT_HIGHFIVE,
            Sfx.RAT_TURRET_DROP => RAT_TURRET_DROP,
            Sfx.RAT_TURRET_PICKUP => RAT_TURRET_PICKUP,
            Sfx.DARTS_EXIT_SPIN => DARTS_EXIT_SPIN,
            Sfx.EXIT_FOOTSTEP => EXIT_FOOTSTEP[Utils.clampI(maybeInfo, 0, EXIT_FOOTSTEP.Length-1)],
            Sfx.EXIT_FOOTSTEP_CELEBRATION => EXIT_FOOTSTEP_CELEBRATION,
            Sfx.EXIT_FOOTSTEP_FALL => EXIT_FOOTSTEP_FALL,
            Sfx.EXIT_CRAWL => EXIT_CRAWL,
            Sfx.UI_OPEN_SETTINGS => UI_OPEN_SETTINGS,
            Sfx.UI_CLOSE_SETTINGS => UI_CLOSE_SETTINGS,
            Sfx.END_ENEMY_HIT => END_ENEMY_HIT,
            Sfx.END_ENEMY_DESTROY => END_ENEMY_DESTROY,
            _ => null,
        };
    }

	/// <summary>
	/// Fixed variant 0: array-backed sounds play their first entry.
	/// </summary>
	internal static void PlayAudio(Sfx type, float volume = 1, float pitch = 1)
	{
		var stream = instance.GetAudioStream(type, 0);

		if (stream == null)
		{
			GD.PrintErr("Unknown Audio "+type);
			return;
		}

		PlayInternal(stream, type, volume, pitch);
	}
	/// <summary>
	/// Like PlayAudio, but info picks the variant for array-backed sounds and is ignored by the
	/// rest.
	/// </summary>
	internal static void PlayAudioWithInfo(Sfx type, int info, float volume = 1, float pitch = 1)
	{
		var stream = instance.GetAudioStream(type, info);

		if (stream == null)
		{
			GD.PrintErr("Unknown Audio "+type);
			return;
		}

		PlayInternal(stream, type, volume, pitch);
	}
	private static void PlayInternal(AudioStream audioStream, Sfx type, float volume, float pitch)
	{
        // The three gold sizes share the rate cap, so bursts of gold effects are thinned out;
        // every other sound always gets a player.
        AudioStreamPlayer player = type == Sfx.DARTS_GOLD_SMALL || type == Sfx.DARTS_GOLD_MED || type == Sfx.DARTS_GOLD_LARGE ? GetGoldPlayer() : GetFromPoolOrCreate();
        if (player == null) return;

        player.Stream = audioStream;
        // sfxVolume is applied only when the sound starts, so a sound that is already playing
        // keeps its loudness if settings change.
        player.VolumeLinear = volume * sfxVolume;
        player.PitchScale = pitch;
        player.Play();
	}

	/// <summary>
	/// Only sets the flag; _Process ramps the loop's volume toward it over the following frames.
	/// </summary>
	internal static void SetScratch(bool scratching)
    {
		isScratching = scratching;
    }
	internal static void SetScratchPitch(float speed)
    {
    }

	/// <summary>
	/// audio must be 0, 1 or 2, otherwise indexing throws. Example: settings [0.5, 0.8, 1] give
	/// music 0.4 and sfx 0.5. Only the music player is updated here; the scratch loop follows on
	/// the next frame.
	/// </summary>
	internal static void SetVolume(int audio, float value)
	{
		volumeSettings[audio] = value;
		musicVolume = volumeSettings[0] * volumeSettings[1];
		sfxVolume = volumeSettings[0] * volumeSettings[2];
		instance.musicPlayer.VolumeLinear = musicVolume * musicMixValue;
	}

	internal static void QueueMusic(MusicIndex music)
	{
		// A new request cancels any pending clear, so music fades back in after the swap.
		instance.clearMusic = false;
		var newMusic = instance.GetMusicStream(music);
		// Requesting the track already assigned drops any queued change, so the mix fades back up
		// on the current track with no restart.
		if (instance.musicPlayer.Stream == newMusic)
		{
			instance.queuedMusic = null;
			return;
		}
		// Enum values 1 through 5 are reported to SettingsManager as 0 through 4; other values are
		// not reported.
		if ((int)music > 0 && (int)music < 6)
		{
			SettingsManager.UpdateSelectedMusic((int)music-1);
		}
		instance.queuedMusic = newMusic;
	}

	/// <summary>
	/// Starts a fade to silence without stopping the player. A later QueueMusic call with the same
	/// track fades it back in from where it is.
	/// </summary>
	internal static void ClearMusic()
	{
		instance.clearMusic = true;
		instance.queuedMusic = null;
	}

	/// <summary>
	/// Maps a MusicIndex to its exported stream; unmatched values give null.
	/// </summary>
	internal AudioStream GetMusicStream(MusicIndex type)
    {
        return type switch
        {
            MusicIndex.MUSIC_BOILER => MUSIC_BOILER,
            MusicIndex.MUSIC_DARTS => MUSIC_DARTS,
            MusicIndex.MUSIC_SCRATCH => MUSIC_SCRATCH,
            MusicIndex.MUSIC_PACHI => MUSIC_PACHI,
            MusicIndex.MUSIC_SUSHI => MUSIC_SUSHI,
            MusicIndex.MUSIC_GACHA => MUSIC_GACHA,
            MusicIndex.MUSIC_ENDGAME => MUSIC_ENDGAME,
            _ => null,
        };
    }
}
