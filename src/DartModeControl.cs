/*
 * Holds the current dart mode as static state: shadow or trial mode can be entered only from
 * regular mode and hides the other mode's button, while DeactivateModes returns both managers to
 * regular.
 */
using Godot;

public class DartModeControl
{
	public const int MODE_REG = 0;
	public const int MODE_SR = 1;
	public const int MODE_TR = 2;
	
	public static int currentMode = MODE_REG;
	public static ShadowRealmManager shadowRealmManager;
	public static TrialModeManager trialModeManager;

	/// <summary>
	/// Resets the mode without notifying either manager.
	/// </summary>
	public static void Clear()
	{
		currentMode = MODE_REG;
	}

	public static void ActivateShadowMode()
	{
		if (currentMode != MODE_REG) return;
		currentMode = MODE_SR;
		shadowRealmManager.activate();
		trialModeManager.setButtonVis(false);
	}
	public static void ActivateTrialMode()
	{
		if (currentMode != MODE_REG) return;
		currentMode = MODE_TR;
		trialModeManager.activate();
		shadowRealmManager.setButtonVis(false);
	}	
 	public static void DeactivateModes()
	{
		currentMode = MODE_REG;
		shadowRealmManager.deactivte();
		trialModeManager.deactivte();
	}

}
