/*
 * Spawns dice into pachinko buckets, animates the one dice being rolled and resolves its result.
 * CheckSlot is the entry point: it checks the unlock and the bucket reservation, then spawns
 * either from a tutorial counter or by a 3% chance. Spawned dice are reserved in BucketReservation
 * and tracked in diceList. A first press on a dice starts its roll, and _Process then cycles its
 * shown number. A second press fixes the result, reports it to the controller and removes the
 * dice. Removal from diceList and release of the bucket always happen together, so a bucket is
 * free again once its dice is gone.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Controls all logic related to Dice and Dice Addon
/// </summary>
public partial class DiceController : Node
{
    [Export] Texture2D[] diceTextures;
    [Export] Texture2D[] diceFonts;
    /// <summary>
    /// Maximum face per dice type; diceType indexes this array, so types 0, 1 and 2 have 6, 8 and
    /// 10 faces.
    /// </summary>
    int[] diceMax = { 6, 8, 10 };
    [Export] PachinkoData pachinkoData;
    [Export] PachinkoController controller;
    [Export] Node2D diceHolder;
    [Export] PackedScene diceContainerScene;

    List<DiceContainer> diceList = new();
    /// <summary>
    /// Starts at 2, so the first preview change comes after two frames; after that it changes every
    /// five frames.
    /// </summary>
    int numChangeDelay = 2;
    /// <summary>
    /// Last number shown in the preview, kept so that consecutive previews never repeat.
    /// </summary>
    private int previousPreviewNum = 0;
    /// <summary>
    /// Index into diceList of the dice being rolled, or -1 when none is; only one dice rolls at a
    /// time.
    /// </summary>
    private int diceRollingIndex = -1;

    public override void _Ready() {
    }

    // See if we can and create a new dice
    public void CheckSlot(int bucket) {
        
        if(PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoRedDiceUnlock) <= 0) return; // Dice not unlocked

        // Check if current bucket is being used
        if(!BucketReservation.isBucketAvailable(bucket)) {
            return; // BEcasue someone else in multiplayer may want the bukcet
        }

        int diceShowCount = PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_DICE_SHOW);
        bool highPriority = false;
        // The counter stops rising at 21, so after the 21st call spawns depend only on the random
        // chance.
        if(diceShowCount < 21) {
            diceShowCount++;
            // The 10th and 20th counted calls always spawn a dice.
            if(diceShowCount == 10 || diceShowCount == 20)
                highPriority = true;
            PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_DICE_SHOW, diceShowCount);
        }
        
        if(highPriority || GD.Randf() < 0.03f) {
            var newDice = diceContainerScene.Instantiate<DiceContainer>();
            // If the reservation fails, the new instance is freed so that it never enters the
            // tree.
            if(BucketReservation.AttemptReserveBucket(bucket, newDice)) {
                CreateNewDice(bucket, newDice);
            } else {
                GD.PrintErr("E23d");
                newDice.QueueFree();
            }
        }
    }

    // Actually Create Dice in proper loction
    private void CreateNewDice(int bucket, DiceContainer newDice) {
        diceHolder.AddChild(newDice);

        newDice.diceNumDisplay.Visible = false;
        newDice.bucket = bucket;
        newDice.SetPositionFromBucket(pachinkoData);
        // The argument is 3, 2 or 1, depending on the highest unlocked colour, which limits the
        // types that can appear.
        int diceType = Utils.RandomInt(
            PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoGreenDiceUnlock) > 0 ? 3 :
                PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoBlueDiceUnlock) > 0 ? 2 : 1
        );
        newDice.diceType = diceType;
        newDice.diceDisplay.Texture = diceTextures[diceType * 2]; //Dice sprites have 2 images per deice
        newDice.diceNumDisplay.Texture = diceFonts[diceType];
        diceList.Add(newDice);
        
        // Hands this controller to the container.
        newDice.connect(this);
    }
    
    public override void _Process(double delta)
    {
        if(diceRollingIndex >= 0) {
            var currentDice = diceList[diceRollingIndex];
            numChangeDelay--;
            if(numChangeDelay <= 0)
            {
                numChangeDelay = 5;
                int currentIndex = GetDiceNumber(currentDice.diceType);
                if(currentIndex == previousPreviewNum) {
                    // Steps to the next face and wraps at the maximum: on a d6, 6 becomes 1 and 3
                    // becomes 4.
                    currentIndex = currentIndex % diceMax[currentDice.diceType] + 1;
                }

                SetDiceNumber(currentDice, currentIndex);
                previousPreviewNum = currentIndex;
            }
        }
    }
    
    private void SetDiceNumber(DiceContainer diceContainer, int selectedIndex) {
        // The font strip places each number 16 pixels apart; 3 maps to x=48 with width 16, while
        // 10 needs width 23.
        int diceWidth = selectedIndex == 10? 23 : 16; //because 10 is thicc
        diceContainer.diceNumDisplay.RegionRect = new Rect2(16 * selectedIndex,0,diceWidth,24);
    }

    public void OnDicePressed(int bucket) {
        int diceIndex = diceList.FindIndex((diceContainer) => diceContainer.bucket == bucket);
        if (diceIndex < 0) {
            GD.PrintErr("Invalid Index?");
            return;
        }

        var diceContainer = diceList[diceIndex];
        if (diceRollingIndex < 0)
        {
            // A roll only starts while the main game is active or about to be.
            if(!controller.isMainGameActiveOrAlmost())
                return; // No starting new dice anymore

            // Switches to the second image of the type's sprite pair.
            diceContainer.diceDisplay.Texture = diceTextures[diceContainer.diceType * 2 + 1];
            diceContainer.diceNumDisplay.Visible = true;
            diceContainer.roll = true;
            diceRollingIndex = diceIndex;

            // show trash option    
            if(PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoPokerPirateUnlock) > 0) {
                diceContainer.trashButton.Visible = true;
            }

            
        }
        else
        {
            // A press on a different dice while one is rolling is ignored.
            if (diceRollingIndex != diceIndex)
            {
                GD.PrintErr("Rolling other");
                return;
            }

            int result = GetDiceNumber(diceContainer.diceType);
            // Each dice type has its own tutorial counter, at enum value 3 plus the type.
            TutorialCounter tutCounter = (TutorialCounter)(3 + diceContainer.diceType);
            int tutcoutResult = PlayerDataManager.GetTutCounter(tutCounter);
            if(tutcoutResult < 3) {
                tutcoutResult++;
                // The second counted roll of each type is forced to the maximum face, so it is
                // critical.
                if(tutcoutResult == 2)
                    result = diceMax[diceContainer.diceType];
                PlayerDataManager.UpdateTutCounter(tutCounter, tutcoutResult);
            }

            SetDiceNumber(diceContainer, result);
            // A roll is critical only when it equals the type's maximum face.
            bool critical = result == diceMax[diceContainer.diceType];

            controller.DiceResults(critical, diceContainer.diceType);
            
            if(critical) {
                //Achievement
                Achievement ach = diceContainer.diceType == (int)Utils.DiceType.RED ? Achievement.RED_DICE_GET :
                diceContainer.diceType == (int)Utils.DiceType.BLUE ? Achievement.BLUE_DICE_GET :
                Achievement.GREEN_DICE_GET;
                AchievementManager.UnlockAchievement(ach);
            }

            diceContainer.fade = true;
            diceContainer.trashButton.Hide();
            diceRollingIndex = -1;
            diceList.RemoveAt(diceIndex);
            // Releasing the bucket lets CheckSlot place a new dice there.
            BucketReservation.ReleaseBucket(diceContainer.bucket);
        }
    }

    public void OnTrashPressed(int bucket)
    {
        int diceIndex = diceList.FindIndex((diceContainer) => diceContainer.bucket == bucket);
        if (diceIndex < 0)
        {
            GD.PrintErr("Invalid Index?");
            return;
        }

        var diceContainer = diceList[diceIndex];
        diceContainer.fade = true;
        diceContainer.trashButton.Hide();
        diceContainer.diceNumDisplay.Visible = false;
        // Clears the rolling state whichever dice is trashed.
        diceRollingIndex = -1;
        diceList.RemoveAt(diceIndex);
        BucketReservation.ReleaseBucket(diceContainer.bucket);
    }
    
    private int GetDiceNumber(int diceType)
    {
        //Check For Protection Multiplier from Shop
        if(PlayerDataManager.GetAttribute(AttributeIndex.DICE_PROTECTION) > 0)
            return Utils.RandomInt(diceMax[diceType] - 1) + 2; // Cannot get 0 or Red multi
        return Utils.RandomInt(diceMax[diceType]) + 1; // Normal chance.
    }
}
