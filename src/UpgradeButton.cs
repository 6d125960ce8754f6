/*
 * Draws one node of an upgrade tree and buys that upgrade when it is clicked or held. In _Ready it
 * turns its world and local index into a global upgrade index, registers itself in a static map
 * keyed by that index, and subscribes to PlayerDataManager level changes. On its first _Process
 * frame it looks up its prerequisite's button in that map to draw a connector line. UpdateDisplay
 * runs once on ready and again on every level-up, and refreshes the level label, the maxed state
 * and visibility. _Process handles hold-to-repeat buying, the affordable glow, and the press and
 * appear animations, while in the editor only the textures are shown.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

[Tool]
public partial class UpgradeButton : TextureButton, LevelUpListener
{
  [Export]private int world;
  [Export]private int upgLocalIndex;
  [Export] public Texture2D icon;
  public int upgradeIndex;
  [Export] public Texture2D border;

  [Export] public Control maxedElement;
  [Export] public Control levelElement;
  [Export] public SpriteNumberControlNode levelLabel;

  [Export] public Sprite2D iconDisplay;
  [Export] public Sprite2D borderDisplay;
  public Sprite2D parentConnector;
  [Export] public PackedScene parentConnectorScene;
  [Export] public Sprite2D upgradeAvailableElement;
  [Export] public Node2D spriteContainerForAnim;

  [Export] private Texture2D ImportantGlowTex;
  [Export] private Texture2D ImportantGlowUpArrowTex;
  [Export] private PackedScene ImportantParticleScene;
  
  /// <summary>
  /// Empties the static index map; _Ready throws on a duplicate index, so the map must be cleared
  /// before a tree of buttons is built again.
  /// </summary>
  public static void Clear(){
    nodeMap.Clear();
  }

  private UpgradeContainer myUpgradeData;

  public override void _Ready() {
    iconDisplay.Texture = icon;
    borderDisplay.Texture = border;
    if (Engine.IsEditorHint()) {
      return;
    }
    // Global index is the end index of the previous world plus the local index: world 0 uses
    // upgLocalIndex directly, and world 2 starts at endIndex[1].
    int virtualWorld = world < 1 ? 0 : UpgradeDatabase.endIndex[world-1];
    upgradeIndex = virtualWorld + upgLocalIndex;
    myUpgradeData = UpgradeDatabase.upgradeDatabase[upgradeIndex];
    MouseEntered += OnMouseOver;
    MouseExited += OnMouseExit;
    
    PlayerDataManager.AddListener(this);
    UpdateDisplay(PlayerDataManager.GetAllUpgradeLevels());
    // Each upgrade index may have only one button.
    if(nodeMap.ContainsKey(upgradeIndex)) {
      throw new System.Exception("Duplicate Upgrade Node: " + upgradeIndex);
    }
    nodeMap.Add(upgradeIndex, this);

    if(myUpgradeData.Important){
      upgradeAvailableElement.Texture = ImportantGlowTex;
      upgradeAvailableElement.GetChild<Sprite2D>(0).Texture = ImportantGlowUpArrowTex;
      particles = ImportantParticleScene.Instantiate<GpuParticles2D>();
      AddChild(particles);
      MoveChild(particles, 0);
      particles.Position = new Vector2(33, 33);
    }

    // These two indices set isJackpotUpgrade, which makes hovering also notify
    // JackpotDisplayManager.
    if(upgradeIndex is 85 or 86) {
      isJackpotUpgrade = true;
    }
  }

  public override void _ExitTree() {
    if (Engine.IsEditorHint()) {
      return;
    }
    upgradeAvailableElement.Visible = false;
    this.MouseEntered -= OnMouseOver;
    this.MouseExited -= OnMouseExit;
    PlayerDataManager.RemoveListener(this);
  }

  private float fxTimer;
  private int animType;
  private float animTimer;
  private const float successAnimDuration = 1f;
  private const float failAnimDuration = 0.45f;
  private bool prevMouseDown;
  private bool lastPressedState;
  private const float INITIAL_PRESS_CD = 0.38f;
  private const float MIN_COOLDOWN = 0.04f;
  private const float COOLDOWN_REDUCTION = 0.87f;
  private float currentCooldown;
  private float reqCooldown = INITIAL_PRESS_CD;
  private const float ANIM_IN_DURATION = 0.48f;
  private float animInTimer = ANIM_IN_DURATION;
  [Export] private Control controlGroup;
  private bool isJackpotUpgrade;
  private GpuParticles2D particles;
  private bool postSetupComplete;
  /// <summary>
  /// -1 is never a real level, so the first UpdateDisplay always sees a change and writes the
  /// label.
  /// </summary>
  private long currentLevel = -1; 
  public override void _Process(double delta) {
    if (Engine.IsEditorHint()) {
      iconDisplay.Texture = icon;
      return;
    }

    // This runs on the first frame rather than in _Ready, so a prerequisite button that readies
    // after this one is already in nodeMap.
    if (!postSetupComplete) {
      postSetupComplete = true;
      if (myUpgradeData.requiredIndex >= 0) {
        UpgradeButton parentNode = nodeMap[myUpgradeData.requiredIndex];
        parentConnector = parentConnectorScene.Instantiate<Sprite2D>();
        GetParent().AddChild(parentConnector);
        // The connector sits at the midpoint of the two buttons plus the same (33,33) offset used
        // for particles, points from the parent toward this button, and stretches by distance/16;
        // buttons 80 units apart give an x scale of 5.
        parentConnector.Position = new Vector2(33, 33) + (Position + parentNode.Position)/2;
        parentConnector.Rotation = Mathf.Atan2(Position.Y - parentNode.Position.Y, Position.X - parentNode.Position.X);
        float distance = Position.DistanceTo(parentNode.Position);
        parentConnector.Scale = new Vector2(distance / 16, 1);
        parentConnector.Visible = Visible;
      }
    }
    
    
    bool shouldPress = false;
    bool mouseDown = Input.IsMouseButtonPressed(MouseButton.Left);
    if (Visible) {
      if (mouseDown && IsHovered()) {
        // A press starts only on the frame the mouse goes down; holding keeps pressing only while
        // the previous frame pressed, so dragging onto the button with the mouse already held does
        // nothing.
        shouldPress = !prevMouseDown || lastPressedState;
      }

      if (shouldPress) {
        // On a fresh press the zero cooldown fires at once; each repeat then waits 0.38, 0.3306,
        // 0.2876 seconds and so on (times 0.87 each time), never less than 0.04.
        if (!lastPressedState) {
          currentCooldown = 0;
          reqCooldown = INITIAL_PRESS_CD;
        }
        currentCooldown -= (float) delta;
        if (currentCooldown <= 0) {
          OnPress();
          currentCooldown = reqCooldown;
          reqCooldown = Mathf.Max(MIN_COOLDOWN, reqCooldown*COOLDOWN_REDUCTION);
        }
      }
    }

    prevMouseDown = mouseDown;
    lastPressedState = shouldPress;

    fxTimer += (float) delta;
    if (Visible) {
      // A maxLevel of 0 or less means the upgrade has no cap.
      bool isMaxed = myUpgradeData.maxLevel > 0 && currentLevel >= myUpgradeData.maxLevel;
      upgradeAvailableElement.Visible = !isMaxed && PlayerDataManager.CanAffordItem(myUpgradeData.currencyType, myUpgradeData.GetCost(currentLevel));
      if (upgradeAvailableElement.Visible) {
        float sinVal = Mathf.Sin(fxTimer);
        // Sine squared makes the alpha swing between 0.7 and 1.0, repeating every π seconds.
        upgradeAvailableElement.SelfModulate = new Color(1,1,1, 0.7f + 0.3f * sinVal * sinVal);
      }

      if (particles != null && myUpgradeData.Important) {
        // Particles on important upgrades show while the upgrade is unbought (level 0) or
        // affordable.
        particles.Visible = currentLevel == 0 || upgradeAvailableElement.Visible;
      }

      if (animType > 0) {
        animTimer += (float) delta;
        // The fail wobble makes three half-swings of up to 0.25 radians over 0.45 seconds and ends
        // upright, since sin(3π) is 0.
        if (animType == 1) {//fail
          float prog = animTimer / failAnimDuration;
          if (prog >= 1) {
            prog = 1;
            animType = 0;
          }

          spriteContainerForAnim.Rotation = Mathf.Sin(prog * Mathf.Pi * 3) * 0.25f;
          spriteContainerForAnim.Scale = new Vector2(1, 1);
          
        } else {// 2 success
          float prog = animTimer / successAnimDuration;
          if (prog > 1) {
            prog = 1;
            animType = 0;
          }

          spriteContainerForAnim.Rotation = 0;
          spriteContainerForAnim.Scale = new Vector2(
            Utils.easeInBounce(0.6f, 1, prog, 2.8f),
            Utils.easeInBounce(1.28f, 1, prog, 2.8f)
            );
        }
        
      }

      // The timer is only below the duration after UpdateDisplay reveals the button. The first
      // half grows the sprites from 0 to full scale, and the second half fades the connector,
      // controls and particles from transparent to opaque.
      if (animInTimer < ANIM_IN_DURATION) {
        animInTimer += (float)delta;
        float t = animInTimer / ANIM_IN_DURATION;
        float scale = 1;
        if(t < 0.5f) {
          scale = Utils.easeInQuad(0, 1, t*2);
        } else {// fade in
          float v = (t - 0.5f) * 2;
          Color modulatedColor = new Color(1, 1, 1, v);
          parentConnector.SelfModulate = modulatedColor;
          controlGroup.Modulate = modulatedColor;
          if(particles != null)
            particles.SelfModulate = modulatedColor;
        }
        spriteContainerForAnim.Scale = new Vector2(scale, scale);
      }
    }
  }
  private static Dictionary<int, UpgradeButton> nodeMap = new Dictionary<int, UpgradeButton>();

  public void OnMouseOver() {
    var upgInfoNode = UpgradeInfo.instance;
    upgInfoNode.Visible = true;
    // The info panel is placed below and left of the button, with X clamped to 8..627; if Y would
    // exceed 265, it is moved up by 269 to show above the button instead.
    var pos = Position + new Vector2(-160, 68);
    if (pos.X < 8) pos.X = 8;
    if (pos.X > 627) pos.X = 627;
    if (pos.Y > 265) pos.Y -= 269;
    upgInfoNode.Position = pos;
    upgInfoNode.ConnectToUpgrade(upgradeIndex);

    if (isJackpotUpgrade) {
      JackpotDisplayManager.OnHoverJackpotUpdate(true);
    }
  }

  public void OnMouseExit() {
    var upgInfoNode = UpgradeInfo.instance;
    // The info panel is shared, so it is hidden only if it still shows this upgrade; another
    // button that has already taken it over keeps it open.
    if(upgInfoNode.connectedUpgradeIndex == upgradeIndex) upgInfoNode.Hide();

    if (isJackpotUpgrade) {
      JackpotDisplayManager.OnHoverJackpotUpdate(false);
    }
  }
  public void OnPress() {
    bool success = PlayerDataManager.AttemptPurchaseUpgrade(upgradeIndex);
    animTimer = 0;
    animType = success ? 2 : 1;
    // The sound is chosen in this order: max level reached, then important, then regular.
    if (success) {
      AudioManager.PlayAudio(myUpgradeData.maxLevel > 0 && currentLevel >= myUpgradeData.maxLevel
        ? Sfx.UI_BUY_MAX_LEVEL
        : myUpgradeData.Important
          ? Sfx.UI_BUY_IMPORTANT
          : Sfx.UI_BUY_REGULAR);

    } else {
      // On failure the repeat interval is reset, so holding on an unaffordable upgrade does not
      // keep speeding up.
      reqCooldown = INITIAL_PRESS_CD;
      AudioManager.PlayAudio(Sfx.UI_CANT_AFFORD);
    }
  }

  public void OnLevelUp(long[] upgradeLevels) {
    UpdateDisplay(upgradeLevels);
  }

  public void UpdateDisplay(long[] levels) {
    long prevLevel = currentLevel;
    currentLevel = levels[upgradeIndex];
    if (currentLevel != prevLevel) {
      levelLabel.UpdateValue(currentLevel.ToString());
      if (myUpgradeData.maxLevel > 0 && currentLevel >= myUpgradeData.maxLevel) {
        levelElement.Visible = false;
        maxedElement.Visible = true;
      } else if (maxedElement.Visible) {
        levelElement.Visible = true;
        maxedElement.Visible = false;
      }
    }

    // A button with a prerequisite stays hidden until that prerequisite's level is above 0. When
    // it is newly shown, its scale and alpha are zeroed and animInTimer is reset, so _Process
    // plays the appear animation.
    if (myUpgradeData.requiredIndex >= 0) {
      bool isVisible = levels[myUpgradeData.requiredIndex] > 0;
      if (isVisible != Visible) {
        Visible = isVisible;
        if(parentConnector != null) parentConnector.Visible = isVisible;
        if (Visible) {
          animInTimer = 0;
          spriteContainerForAnim.Scale = new Vector2(0, 0);
          Color modulatedColor = new Color(1, 1, 1, 0);
          if(parentConnector != null)
            parentConnector.SelfModulate = modulatedColor;
          controlGroup.Modulate = modulatedColor;
          if(particles != null)
            particles.SelfModulate = modulatedColor;
        }
      }
    }
  }
}
