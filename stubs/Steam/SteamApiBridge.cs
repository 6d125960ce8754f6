// Stand-in for the Steam achievements bridge, which these machines can't have: the node that
// AchievementManager exports as SteamApiBridge. The achievements set on it live in memory, for as
// long as the node does.
using System.Collections.Generic;
using Godot;

public partial class SteamApiBridge : Node
{
    private readonly HashSet<string> achieved = new HashSet<string>();

    public bool GetAchievement(string name)
    {
        return achieved.Contains(name);
    }

    public void SetAchievement(string name)
    {
        achieved.Add(name);
    }
}
