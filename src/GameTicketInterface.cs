/*
 * Shared base for scratch tickets: subclasses create and reveal elements, while this class holds
 * the per-ticket jackpot count and the previous score used for experience deltas.
 */
using Godot;
using System.Numerics;

public abstract partial class GameTicketInterface : Node
{
    protected int ticketJackpotsFound = 0;
    protected Vector2I ticketSize;
    protected BigInteger prevPoints = 0;

    public abstract void Init();
    public abstract Texture2D[] CreatePrize(int x, int y, int index);
    public abstract bool RevealTile(int index, Godot.Vector2 position);
    public abstract BigInteger GetWinnings();

    public abstract int GetTicketIndex();

    public abstract void ReActivate();

    public void JackpotFound()
    {
        ticketJackpotsFound++;

        // The equality check awards the jackpot once, on the third find; later finds do not award
        // it again.
        if (ticketJackpotsFound == 3)
        {
            PlayerDataManager.AwardJackpot(GetTicketIndex());
        }
    }

    internal void setSize(Vector2I sizeVec)
    {
        ticketSize = sizeVec;
    }
}
