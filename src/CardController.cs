/*
 * Turns occasional pachinko bucket hits into playing cards that fly into a five-card poker hand,
 * then scores the hand and pays a reward. CheckSlot gates each slot by upgrade, remaining deals,
 * bucket availability and a random roll, then reserves the bucket for a new CardStatic. MoveCard
 * takes such a card and its slot, draws a deck card not yet in the hand and adds it to handHolder.
 * When the fifth card lands, it scores the hand and sets pauseNewCards. OnUpdate, registered with
 * UpdateCoordinatorNode, then counts endTimer down, grants ball-time, clears the hand and reopens
 * dealing.
 */
using Godot;

public partial class CardController : Node, LoopListener
{
    /// <summary>
    /// Horizontal gap of 45 between hand slots; slot 4 sits at x = 180 in handHolder space.
    /// </summary>
    public const float handSpacing = 30F * 1.5F;
    public const int DECK_SIZE = 52;

    [Export]
    public Texture2D[] cardBacks;
    [Export]
    public Texture2D[] cardFronts;
    [Export]
    public Node2D cardHolder;
    [Export]
    public Node2D handHolder;
    [Export]
    public PackedScene movingCardScene;
    [Export]
    public PachinkoData pachinkoData;
    [Export]
    public Label handLabel;

    public const int CARDS_IN_A_HAND = 5;
    /// <summary>
    /// Set when the fifth card lands; OnUpdate does nothing until then.
    /// </summary>
    public bool pauseNewCards;
    int nextHandIndex;
    /// <summary>
    /// CheckSlot decrements this per created card and the payout resets it, so at most five cards
    /// are dealt per hand even while earlier ones are still in flight.
    /// </summary>
    public int cardsLeftToDeal = 5; //only can give 5 at a time (poker style)
    /// <summary>
    /// Counts OnUpdate calls: the label appears once it reaches 60 (40 calls in) and the payout
    /// runs at 0 (100 calls in).
    /// </summary>
    int endTimer = 100;
    CardToHand[] handInstanceList = new CardToHand[CARDS_IN_A_HAND];
    /// <summary>
    /// Deck indices of cards already in the current hand; only the first nextHandIndex entries are
    /// meaningful.
    /// </summary>
    int[] drawnCards = new int[CARDS_IN_A_HAND];
    int framesUntilCardCheck = 25;
    CardScore.PokerHands recentHand;

    [Export]
    LeftPanelManager leftPanelManager;
    [Export]
    BallSpawnerMain ballSpawnerMain;
    [Export]
    FloatUpAndFadeControl handWinContainer;
    [Export]
    SpriteNumberControlNode handWinNumDisplay;


    public override void _Ready()
    {
        UpdateCoordinatorNode.instance.AddListener(this);
    }

    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }

    public void OnUpdate(long frame, float[] input)
    {
        if (pauseNewCards)
        {
            endTimer--;
            if (!handLabel.Visible && endTimer <= 60)
            {
                handLabel.Visible = true;
            }
            if (endTimer <= 0) //reset since the hand is over
            {
                // Best-hand tracking only runs once the poker-track upgrade is owned.
                if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoPokerTrack) > 0)
                {
                    if (PlayerDataManager.MaybeUpdateBestHand(recentHand))
                    {
                        leftPanelManager.CheckUpdateBestHand();
                    }
                }
                endTimer = 100;



                // Reward seconds are the multiplier attribute times the hand's table entry; a
                // multiplier of 1.5 with TWO_PAIR (30) gives 45 seconds.
                double seconds = PlayerDataManager.GetAttribute(AttributeIndex.PACHI_POKER_REWARD_MULTI) * CardScore.GetHandBallGenTimeReward(recentHand);
                
                var immediateGain = ballSpawnerMain.AddImmediateSecondsOfBallGains(seconds);
                handWinNumDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(immediateGain), -1);
                
                handWinContainer.Start(-0.27F, 1.6F);
                

                pauseNewCards = false;
                cardsLeftToDeal = 5;
                handLabel.Visible = false;
                // Each card starts its exit animation and its slot is cleared so the next hand
                // fills from empty.
                for (int i = 0; i < CARDS_IN_A_HAND; i++)
                {
                    handInstanceList[i].StartExit(0.16F);
                    handInstanceList[i] = null;
                }
            }
        }
    }

    public void MoveCard(CardStatic activeCardInstance, int slot) //moves the given card to the next hand slot
    {
        // A duplicate steps forward one index, wrapping 51 to 0, and the scan restarts over all
        // drawn cards. This ends because at most four cards are already drawn.
        int cardPullIndex = Utils.RandomInt(DECK_SIZE);
        bool goAgain;
        while (true)
        {
            goAgain = true;
            for (int i = 0; i < nextHandIndex; i++)
            {
                if (cardPullIndex == drawnCards[i])
                {

                    cardPullIndex = (cardPullIndex + 1) % DECK_SIZE;
                    goAgain = false;
                    break;
                }
            }
            if (goAgain)
            {
                break;
            }
        }
        drawnCards[nextHandIndex] = cardPullIndex;

        // Index 27 gives value 1 and suit 2; the integer division already floors.
        int cardValue = cardPullIndex % 13; //number
        int cardSuit = (int)Mathf.FloorToInt((float)(cardPullIndex / 13)); // 0 to 3 inclusive of suit
        CardToHand cardInstance = movingCardScene.Instantiate<CardToHand>();
        handHolder.AddChild(cardInstance);
        // The start point converts the card's global position into handHolder's local space, and
        // the target is this slot's offset.
        cardInstance.AssignData(cardHolder.GlobalPosition + activeCardInstance.centerPos - handHolder.GlobalPosition, new Vector2(handSpacing * nextHandIndex, 0), activeCardInstance.Texture, cardFronts[cardPullIndex], cardValue, cardSuit);
        handInstanceList[nextHandIndex] = cardInstance;

        nextHandIndex++;
        // The fifth card completes the hand: it is scored, the index resets for the next hand, and
        // dealing pauses until OnUpdate pays out.
        if (nextHandIndex >= CARDS_IN_A_HAND)
        {
            CardScore.PokerHands ph = CardScore.SortAndCalculateHandScore(handInstanceList);
            nextHandIndex = 0;
            endTimer = 100;
            pauseNewCards = true;
            handLabel.Text = CardScore.GetHandText(ph);
            recentHand = ph;
            if (ph >= CardScore.PokerHands.THREE_OF_A_KIND)
            {
                AchievementManager.UnlockAchievement(Achievement.TRIPS_OR_BETTER);
            }
        }
        // The board card is freed and its bucket released on every call, whether or not the hand
        // completed.
        activeCardInstance.QueueFree();
        BucketReservation.ReleaseBucket(slot);
    }


    public void CheckSlot(int slot)
    {
        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoPokerPirateUnlock) <= 0)
        {
            return;
        }
        // Dealing stops once five cards are out for this hand.
        if (cardsLeftToDeal <= 0) // for that initial hand
        {
            return;
        }


        if (!BucketReservation.isBucketAvailable(slot))
        {
            return;
        }
        /* rng is reordered to prevent a 5 money ball from having a 95% chance of being cardified */
        if (GD.Randf() < 0.065F)
        {
            CardStatic activeCardInstance = new CardStatic();
            if (BucketReservation.AttemptReserveBucket(slot, activeCardInstance))
            {
                CreateCard(slot, activeCardInstance);
                cardsLeftToDeal--;
            }
            else
            {
                GD.PrintErr("E23c");
                activeCardInstance.QueueFree();
            }
        }
    }
    void CreateCard(int slot, CardStatic activeCardInstance)
    {
        activeCardInstance.cardBacks = cardBacks;
        cardHolder.AddChild(activeCardInstance); //relax it will be on the right pin hole during the movement next frame
        activeCardInstance.SetPressData(this, slot);
        activeCardInstance.SetPositionFromBucket(pachinkoData);
    }

    public void OnDraw(long frame, float part)
    {
    }
}
