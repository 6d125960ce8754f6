/*
 * Shows one row per ticket with its level, multiplier, exp progress and a bar of ring sprites, one
 * ring per level up to 200. The node registers with PlayerDataManager as a listener in _Ready and
 * removes itself in _ExitTree, and OnTicketChange redraws only the changed row. Rows start hidden
 * with the unknown texture and "???" until UnlockTicket reveals them, and ticket 0 is revealed on
 * startup.
 */
using Godot;
using BigInteger = System.Numerics.BigInteger;
public partial class AbbacusUiManager : Node2D, AbbacusListener
{
    // Constants
    const float barWidth = 450;

    // Exported variables
    [Export]
    public AbbacusBar[] elements;
    [Export]
    public Texture2D[] ringTexList;
    [Export]
    public Texture2D ticketTexUnknown;
    [Export]
    public Texture2D[] ticketTexArray;

    // Variables
    int xpT = 0;
    int level = 0;

    // Called when the node enters the scene tree for the first time.
    public override void _Ready()
    {
        PlayerDataManager.AddAbbacusListener(this);

        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].ticketIcon.Texture = ticketTexUnknown;
            elements[i].nameLabel.Text = "???";
            elements[i].detailsContainerA.Hide();
            elements[i].detailsContainerB.Hide();
        }
        // Ticket 0 is revealed at startup after every row was reset above.
        UnlockTicket(0);
        UpdateDisplay();
    } // end of _Ready()

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveAbbacusListener(this);
    }


    // Update updates the abbacus meter and displays.
    public void UpdateDisplay()
    {
        for (int i = 0; i < elements.Length; i++)
        {
            UpdateRow(i);
        }
    } // end of UpdateDisplay()

    /// <summary>
    /// Reads level and exp for ticket i from PlayerDataManager and rebuilds that row's labels and
    /// rings from scratch.
    /// </summary>
    private void UpdateRow(int i)
    {
        long levelVal = PlayerDataManager.GetTicketLevel(i);
        BigInteger expVal = PlayerDataManager.GetTicketXp(i);

        elements[i].levelVal.UpdateValue(CurrencyManager.GetBigIntForDisplay(levelVal));
        elements[i].multiLabel.Text = NumberFormat.TwoDecimalsMax(GetAbbacusMultiplierForTicket(i)) + "x";
        elements[i].expLabel.Text = CurrencyManager.GetBigIntForDisplay(expVal) + "/" + CurrencyManager.GetBigIntForDisplay(TicketCompleteManager.GetRequiredExp(i, levelVal));

        // Removes the old rings first so repeated redraws don't stack sprites.
        Utils.ClearAllChildren(elements[i].Bar);
        // Caps the drawn rings at 200, even when the level is higher.
        int displayLevel = (int)Mathf.Min(200, levelVal);
        for (int abacusLevel = 0; abacusLevel < displayLevel; abacusLevel++)
        {
            Sprite2D sprite = new();
            sprite.Texture = ringTexList[i];
            elements[i].Bar.AddChild(sprite);

            int targetLen;
            // Spacing is set by the next threshold above the ring count: 40 rings give targetLen
            // 50, step 450/50 = 9, and rings at x = -225, -216, ... up to -225 + 39*9 = 126.
            if (displayLevel < 30)
            {
                targetLen = 30;
            }
            else if (displayLevel < 50)
            {
                targetLen = 50;
            }
            else if (displayLevel < 100)
            {
                targetLen = 100;
            }
            else if (displayLevel < 150)
            {
                targetLen = 150;
            }
            else
            {
                targetLen = 200;
            }

            float step = (float)(barWidth / targetLen);
            // Starting at -225, half of barWidth, makes a full bar span from -225 to 225 around
            // the node.
            float x = -225 + (abacusLevel * step);

            sprite.Position = new Vector2(x, 0);
        }

    }

    public override void _Process(double delta)
    {
    }

    public static double GetAbbacusMultiplierForTicket(int i)
    {
        // Each level adds 0.1, so level 15 gives 2.5x.
        return 1 + PlayerDataManager.GetTicketLevel(i) * 0.1;
    } // end of GetAbbacusMultiplierForTicket()

    public static double GetTotalTicketLevel()
    {
        long tally = 0;
        // Sums a fixed five tickets, no matter how many rows exist.
        for (int i = 0; i < 5; i++)
        {
            tally += PlayerDataManager.GetTicketLevel(i);
        }
        return tally;
    } // end of GetTotalTicketLevel()

    public void OnTicketChange(int i)
    {
        UpdateRow(i);
    }

    internal void UnlockTicket(int i)
    {
        // Unlocking an already unlocked row does nothing.
        if (!elements[i].unlocked){
            elements[i].unlocked = true;
            elements[i].ticketIcon.Texture = ticketTexArray[i];
            elements[i].nameLabel.Text = ScratchUiDisplay.ticketNames[i];
            elements[i].detailsContainerA.Show();
            elements[i].detailsContainerB.Show();
        }
    }

} // end of class AbbacusUiManager
