/*
 * Turns the fuel display golden once the sushi-ticket jackpot is owned, whether it was owned
 * before this node became ready or arrives later. OnJackpot ignores its argument and checks the
 * ticket itself, and isGolden stops MakeGolden from running twice.
 */
using Godot;

public partial class SushiJackpotChecker : Node, JackpotListener
{
    [Export]
    private FuelManager fuelManager;
    private bool isGolden = false;
    internal const int JACKPOT_SUSHI_TICKET = 3;

    public override void _Ready()
    {
        PlayerDataManager.AddJackpotListener(this);

        if (PlayerDataManager.HasGotJackpot(JACKPOT_SUSHI_TICKET))
        {
            OnJackpot(JACKPOT_SUSHI_TICKET);
        }
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveJackpotListener(this);
    }

    public void OnJackpot(int jackpot)
    {
        if (!isGolden && PlayerDataManager.HasGotJackpot(JACKPOT_SUSHI_TICKET))
        {
            isGolden = true;
            fuelManager.MakeGolden();
        }
    }
}
