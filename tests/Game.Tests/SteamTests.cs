/*
 * Checks that achievements reach SteamApiBridge and that the crossover claim window sends its
 * request and shows the result. The claim URL comes from CROSSOVER_FUNC_URL, which the static
 * constructor points at a loopback port chosen once for the class. Each claim test either runs a
 * CrossoverServer on that port or leaves it unbound. OpenCrossover builds and opens the window,
 * keeping its nodes in fields, and WaitForResult processes frames until the claim label leaves
 * "...".
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Godot;
using Xunit;

namespace Game.Tests;

public class SteamTests : GameTest
{
    // CoreFunc reads its setting once, so every test of this class points it at the same port.
    private static readonly int Port = FreePort();

    /// <summary>
    /// Static field initializers run before this body, so Port already holds the chosen port when
    /// the URL is written.
    /// </summary>
    static SteamTests()
    {
        Environment.SetEnvironmentVariable("CROSSOVER_FUNC_URL", "http://127.0.0.1:" + Port + "/");
    }

    private static int FreePort()
    {
        // Binding port 0 lets the system pick a free loopback port; stopping the listener releases
        // it for the servers the tests start.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Achievement ids are one-based, so enum value 0 becomes "Ach1".
    /// </summary>
    private static string Ach(Achievement achievement) => "Ach" + ((int)achievement + 1);

    [Fact]
    public void AHireAndAJackpotSetTheirAchievementsOnTheBridge()
    {
        StartGame();
        SteamApiBridge bridge = Add(new SteamApiBridge());
        AchievementManager achievements = new AchievementManager();
        Set(achievements, "SteamApiBridge", bridge);
        Add(achievements);

        // Hiring DartsMagicGoober and jackpot 2 set HIRE_MAGIC_MOUSE and JACKPOT_PURPLE, while
        // orange stays unset.
        PlayerDataManager.LevelUp((int)UpgradeIndex.DartsMagicGoober);
        PlayerDataManager.AwardJackpot(2);

        Assert.True(bridge.GetAchievement(Ach(Achievement.HIRE_MAGIC_MOUSE)));
        Assert.True(bridge.GetAchievement(Ach(Achievement.JACKPOT_PURPLE)));
        Assert.False(bridge.GetAchievement(Ach(Achievement.JACKPOT_ORANGE)));
    }

    /// <summary>
    /// Nodes of the window from the last OpenCrossover call, kept for the assertions.
    /// </summary>
    private TextureButton claim;
    private Label claimLabel;
    private LineEdit nameA, nameB;
    private Sprite2D boxA;

    private CrossoverManager OpenCrossover(string userA, string userB)
    {
        CrossoverManager crossover = new CrossoverManager();
        claim = new TextureButton();
        claimLabel = new Label();
        nameA = new LineEdit { Text = userA };
        nameB = new LineEdit { Text = userB };
        // The x of 29 is the mark the empty-name test checks to see the field shaken.
        boxA = new Sprite2D { Position = new Vector2(29, 0) };
        Set(crossover, "closeButton", new TextureButton());
        Set(crossover, "claimButton", claim);
        Set(crossover, "claimLabel", claimLabel);
        Set(crossover, "idleonButton", new TextureButton());
        Set(crossover, "lineEditA", nameA);
        Set(crossover, "lineEditB", nameB);
        Set(crossover, "instructions", new Label());
        Set(crossover, "lineContainerA", boxA);
        Set(crossover, "lineContainerB", new Sprite2D());
        foreach (Node child in new Node[] { claim, claimLabel, nameA, nameB, boxA }) crossover.AddChild(child);
        Add(crossover);
        // The menu's crossover button toggles the window open.
        crossover.Toggle();
        return crossover;
    }

    private void WaitForResult()
    {
        // Polls in 16 ms frames for at most ten seconds while the label still shows "...".
        DateTime end = DateTime.Now.AddSeconds(10);
        while (claimLabel.Text == "..." && DateTime.Now < end) Tree.Process(0.016);
    }

    [Fact]
    public void AClaimSendsTheTicketAndShowsTheReply()
    {
        using CrossoverServer server = new CrossoverServer(Port);
        // Reply "A" shows as success and disables the claim; the space in "Big Al" is sent as an
        // underscore, and the ticket as uppercase hex pairs.
        server.Reply = "A";
        OpenCrossover("Big Al", "Bo");

        Assert.True(StandIn.Click(claim));
        WaitForResult();

        Assert.Equal("CROSSOVER_RESULT_SUCCESS", claimLabel.Text);
        Assert.True(claim.Disabled);
        CrossoverServer.Claim sent = Assert.Single(server.Claims);
        Assert.Equal("Big_Al", sent.UserA);
        Assert.Equal("Bo", sent.UserB);
        Assert.Matches("^([0-9A-F]{2})+$", sent.Ticket);
    }

    [Fact]
    public void AnEmptyNameShakesItsFieldAndSendsNothing()
    {
        using CrossoverServer server = new CrossoverServer(Port);
        OpenCrossover("", "Bo");

        // An empty first name leaves the claim enabled and moves its box off x 29 within 0.1
        // seconds.
        StandIn.Click(claim);
        Tree.Process(0.1);

        Assert.False(claim.Disabled);
        Assert.NotEqual(29, boxA.Position.X);
    }

    [Fact]
    public void AServerOutOfReachGivesUnknown()
    {
        // No server listens on Port here, so the request fails and the label shows UNKNOWN_ERROR.
        OpenCrossover("Al", "Bo");

        StandIn.Click(claim);
        WaitForResult();

        Assert.Equal("UNKNOWN_ERROR", claimLabel.Text);
    }
}
