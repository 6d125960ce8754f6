/*
 * Maps a sushi value to a font offset that rises in steps: 0 below 9, 1 for 9–13, 2 for 14–18, 3
 * for 19–28, and 4 from 29 up.
 */
using Godot;

public class SushiUtils
{
    internal static int GetFontIndexOffset(int sushiVal)
    {
        if (sushiVal >= 29)
        {
            return 4;
        }
        else if (sushiVal >= 19)
        {
            return 3;
        }
        else if (sushiVal >= 14)
        {
            return 2;
        }
        else if (sushiVal >= 9)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
}
