/*
 * Formats numbers for display: ThreeDigits truncates from 100 up (123.9 gives 123), and uses one
 * decimal from 10 and two decimals below that.
 */
using Godot;

public class NumberFormat {
    public static string ThreeDigits(double number)
    {
		if(number >= 100)
		{
			return Mathf.FloorToInt(number)+"";
		}
        if(number >= 10)
        {
			return string.Format("{0:N1}", number);
        }
		return string.Format("{0:N2}", number);
    }
	public static string TwoDecimalsAlways(double number){
		return string.Format("{0:N2}", number);
	}
	internal static string TwoDecimalsMax(double number)
	{
		return string.Format("{0:0.##}", number);
	}
}
