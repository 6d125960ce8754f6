// Stand-in for the Steam platform bridge, which these machines can't have. Steam_StartGetTicket
// makes a new random session ticket here, where Steam would issue one, and hands it on through
// the "steam_ticket_ready" signal as Steam's callback does.
using System;
using Godot;

public static class SteamBridgeCSharp
{
    private const string TICKET_READY = "steam_ticket_ready";
    private const int TICKET_LENGTH = 16;

    private static GodotObject signalBridge;

    public static GodotObject Steam_GetGdApiBridgeForSignal()
    {
        if (signalBridge == null)
        {
            signalBridge = new GodotObject();
            signalBridge.AddUserSignal(TICKET_READY);
        }
        return signalBridge;
    }

    public static void Steam_StartGetTicket()
    {
        byte[] ticket = new byte[TICKET_LENGTH];
        Random.Shared.NextBytes(ticket);
        Godot.Collections.Array values = new Godot.Collections.Array();
        foreach (byte value in ticket)
        {
            values.Add(value);
        }
        Steam_GetGdApiBridgeForSignal().EmitSignal(TICKET_READY, values);
    }
}
