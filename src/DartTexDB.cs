/*
 * Keeps the dart textures in step with the DartsFlightsOfFancy upgrade level. It registers for
 * level-up events and also flags one update for the first _Process call. The update work swaps
 * texture sets only when the level rises above the flight last applied. It then pushes one texture
 * per dart type to the four dart pools, the arm sprite and the trial-mode manager.
 */
using Godot;

public partial class DartTexDB : Node, LevelUpListener{
    [Export]
    public Godot.Texture2D[] dartTexArray;
    [Export]
    public Godot.Texture2D[] dartArmArray;
    [Export]
    public DartPoolNode dartPoolNode;
    [Export]
    public StuckDartPoolNode stuckDartPoolNode;
    [Export]
    public FadingDartPoolNode fadingDartPoolNode;
    [Export]
    public FallingDartPoolNode fallingDartPoolNode;
    [Export]
    public TrialModeManager trialModeManager;
    /// <summary>
    /// Starts at 0, so an upgrade level of 0 returns early and the exported default textures stay
    /// in place.
    /// </summary>
    private int currentFlight;
        private bool needsUpdate;
    public override void _Ready()
    {
        PlayerDataManager.AddListener(this);
        needsUpdate = true;
    }

    public override void _Process(double delta)
    {
        if (needsUpdate){
            needsUpdate = false;
            UpdateFlight();
        }
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }

    public void OnLevelUp(long[] upgradeLevels){
        UpdateFlight();
    }

    private void UpdateFlight(){
        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsFlightsOfFancy) <= currentFlight){
            return;
        }
        int upgradeLevel = (int)PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsFlightsOfFancy);
        currentFlight = upgradeLevel;
        
        // dartTexArray is laid out in rows of ten per dart type, so type i at flight f sits at i *
        // 10 + f; for flight 3 this picks indices 3, 13, 23 … 93.
        Godot.Texture2D[] replacementSet = new Godot.Texture2D[10];
        for(int i = 0; i < 10; i++){
            replacementSet[i] = dartTexArray[i * 10 + currentFlight];
        }
        dartPoolNode.updateTextures(replacementSet);
        stuckDartPoolNode.updateTextures(replacementSet);
        fadingDartPoolNode.updateTextures(replacementSet);
        fallingDartPoolNode.updateTextures(replacementSet);
        PlayerDarts.UpdateArmTexture(dartArmArray[currentFlight]);
        trialModeManager.UpdateTextureIndex(upgradeLevel);
        // Darts already stuck keep their old texture, so outside the regular mode they are
        // removed.
        if (DartModeControl.currentMode != DartModeControl.MODE_REG){
            stuckDartPoolNode.ClearAll();
        }
    }
}
