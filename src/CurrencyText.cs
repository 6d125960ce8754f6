/*
 * Each frame shows the active world's currency via the sprite-number display, skipping when no
 * world is selected.
 */
using System.Numerics;
using Godot;

public partial class CurrencyText : SpriteNumberControlNode
{
    public override void _Process(double delta) {

        if (WorldController.CURRENT_WORLD < 0) {
            return;
        }

        string currencyStr = CurrencyManager.GetBigIntForDisplay(PlayerDataManager.GetCurrency(WorldController.CURRENT_WORLD));

        UpdateValue(currencyStr, WorldController.CURRENT_WORLD);
    }
}
