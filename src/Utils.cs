/*
 * Static helpers for animation and UI. Most of the code is easing functions, which map a progress
 * value t to a value between a and b. Most of them clamp t to 0..1, but the quad, cube, quart and
 * exponential eases do not. Besides the eases there are shared colour constants, weighted random
 * slot picks for tickets, child-node clearing, Roman numerals, formatting of frame counts as clock
 * text, and "$0" substitution in translated strings.
 */
using Godot;

/* Utils
 * Global class with commonly used math functions. */

public class Utils {
	// Dice colours in the order of DiceContainer.diceType.
	public enum DiceType { RED, BLUE, GREEN }

	public static float clamp(float a, float min, float max) { 
		if(a>max) return max;
		if(a<min) return min;
		return a;
	}
	public static int clampI(int a, int min, int max) { 
		if(a>max) return max;
		if(a<min) return min;
		return a;
	}

	/// <summary>
	/// Because t is clamped, the result never overshoots. For example, from 0 to 8 at t 0.25 the
	/// result is 2.
	/// </summary>
	public static float lerp(float a, float b, float t) {
		t = clamp(t, 0.0f, 1.0f);
		return a * (1f-t) + (b * t);
	}

	public static float smoothstep(float a, float b, float t) {
		t = clamp(t, 0.0f, 1.0f);
		// 3t²−2t³ has zero slope at both ends. t 0.25 maps to 0.15625, and t 0.5 stays at 0.5.
		t = 3.0f * t * t - 2.0f * t * t * t;
		return a * (1f-t) + (b * t);
	}

	public static float easeInOutCirc(float a, float b, float t) {
		t = clamp(t, 0.0f, 1.0f);
		// The second half is mirrored (t2 = 2−2t) so the circular ease-in curve can be reused.
		// After the shared formula, t3 is flipped back with 1−t3. At t 0.5 both halves meet at
		// 0.5.
		float t2 = t*2f;
		if(t > 0.5) t2 = 2f- t2;
		float t3 = 0.5f * (1- Mathf.Sqrt(1-(t2*t2))); // This is the ease output function here

		if(t > 0.5) t3 = 1-t3;
		return a + ((b-a)*t3);
	}

	public static float easeInBounce(float a, float b, float t, float bounce) {
		t = clamp(t, 0.0f, 1.0f);
		// Returns b exactly at the end, because 2^(−10t)·sin(...)+1 is only close to 1 at t 1. At
		// t 0 the sine term is sin(−π/2) = −1, which gives exactly a.
		if(t >= 1) return b;
		var t2 = Mathf.Pow(2, -10 * t) * Mathf.Sin((bounce * t - 0.25f) * 2 * Mathf.Pi) + 1;
		return a + ((b-a)*t2);
	}

	public static Vector2 smoothstep(Vector2 a, Vector2 b, float t) {
		t = clamp(t, 0.0f, 1.0f);
		t = 3.0f * t * t - 2.0f * t * t * t;
		return a * (1f-t) + (b * t);
	}

	public static float smoothbounce(float a, float b, float tUpDown) {
		tUpDown = clamp(tUpDown, 0.0f, 1.0f);
		// Rises from a to b over the first half and falls back to a over the second half. tUpDown
		// 0.5 gives b, and 0.25 gives the midpoint.
		float t = tUpDown>0.5? (2.0f - 2.0f * tUpDown) : (2.0f * tUpDown);
		t = 3.0f * t * t - 2.0f * t * t * t;
		return a * (1f-t) + (b * t);
	}

	public static Vector2 smoothbounce(Vector2 a, Vector2 b, float tUpDown) {
		tUpDown = clamp(tUpDown, 0.0f, 1.0f);
		float t = tUpDown>0.5? (2.0f - 2.0f * tUpDown) : (2.0f * tUpDown);
		t = 3.0f * t * t - 2.0f * t * t * t;
		return a * (1f-t) + (b * t);
	}

	public static float doublebounce(float a, float b, float c, float tUpDown) {
		tUpDown = clamp(tUpDown, 0.0f, 1.0f);
		// Three legs: a→b over the first 20%, b→c over the next 40%, and c→a over the last 40%.
		// The factors 5 and 2.5 stretch each leg back to a 0..1 range.
		if(tUpDown < 0.2) {
			return smoothstep(a,b,tUpDown*5);
		} else if (tUpDown < 0.6) {
			return smoothstep(b,c,(tUpDown-0.2f)*2.5f);
		} else {
			return smoothstep(c,a,(tUpDown-0.6f)*2.5f);
		}
	}

	public static float easeInOutBack(float a, float b, float t) {
		t = clamp(t, 0.0f, 1.0f);
		float t2 = t*2f;
		if(t > 0.5) t2 = 2f- t2;
		// Uses the same half mirroring as easeInOutCirc. easeBackCore goes negative for small
		// inputs, so the value dips before a early on and overshoots b late. For example, t2 0.5
		// gives 0.5·(0.25−0.64) = −0.195, which halves to −0.0975.
		float t3 = 0.5f * easeBackCore(t2, 0.64f);

		if(t > 0.5) t3 = 1-t3;
		return a + ((b-a)*t3);
	}

	public static float easeOutBack(float a, float b, float t) {
		t = clamp(t, 0.0f, 1.0f);
		// The core is applied to 1−t and the result inverted, so the overshoot comes out past b.
		// At t 0.5 the core is 0.5·(0.25−0.45) = −0.1, which gives 1.1 of the way to b.
		float t2 = 1 - t;
		float t3 = easeBackCore(t2, 0.45f);
		return a + ((b-a)*(1-t3));
	}

	private static float easeBackCore(float t, float amp) {
		// t³ minus amp·t·sin(πt). This is 0 at t 0 and, because sin π is 0, 1 at t 1.
		return t*(t*t-(amp*Mathf.Sin(t*Mathf.Pi)));
	}

	static internal float easeInQuad(float startSize, float targetSize, float t) {
		var t2 = t * t;
		return startSize + ((targetSize - startSize) * t2);
	}

	static internal float easeOutQuad(float startSize, float targetSize, float t) {
		var t2 = 1 - (1 - t) * (1 - t);
		return startSize + ((targetSize - startSize) * t2);
	}

	static internal float easeInCube(float a, float b, float t) {
		var t2 = t * t * t;
		return a + ((b - a) * t2);
	}

	static internal float easeOutCube(float a, float b, float t) {
		var t2 = 1 - t;
		t2 = 1 - (t2*t2*t2);
		return a + ((b - a) * t2);
	}

	static internal float easeSlowMiddle(float a, float b, float t) {
		t = clamp(t, 0.0f, 1.0f);

		float t3;
		// Three pieces that join where the boundaries meet: about 0.4606 at t 0.237 and about
		// 0.5400 at t 0.726. The middle line has a slope of only 0.162, so the value barely moves
		// across that stretch.
		if (t < 0.237) {
			var t2 = 2 * t - 0.5f;
			t3 = 1.8f * (-t2 * t2 + 0.25f) + t * 0.05f;
		} else if (t < 0.726) {
			t3 = 0.162407f * t + 0.422127f;
		} else {
			var t2 = 2 * t - 1.48f;
			t3 = 1.8f * (t2 * t2 + 0.15f) + t * 0.37f;
		}
		return a + ((b - a) * t3);
	}

	static public Vector2 RotateAroundPt(Vector2 point, Vector2 center, float angle) {
		// Rotates the offset from center by angle radians and then adds center back. For example,
		// (1,0) rotated by π/2 about the origin gives (0,1).
		var sincos = Mathf.SinCos(angle);
		var sin = sincos.Sin;
		var cos = sincos.Cos;
		return new Vector2((point.X - center.X) * cos - (point.Y - center.Y) * sin + center.X, 
							(point.X - center.X) * sin + (point.Y - center.Y) * cos + center.Y);
	}

	internal static int RandomInt(int v) {
		// The clamp keeps the result at v−1 or below even if Randf returns 1, so for positive v
		// the result is in 0..v−1.
		return clampI(Mathf.FloorToInt(GD.Randf() * v), 0 , v-1);
	}

	public static Color DEFAULT_COLOR = new Color(1.0f,1.0f,1.0f,1.0f);
	public static Color BLACK = new Color(0.0f,0.0f,0.0f,1.0f);
	public static Color LIGHT_INACTIVE_COLOR = new Color(0.9f,0.9f,0.9f,1.0f);
	public static Color SLIGHTLY_INACTIVE = new Color(0.81f,0.81f,0.81f,1.0f);
	public static Color INACTIVE_GREY_COLOR = new Color(0.63f,0.63f,0.63f,1.0f);
	public static Color HALF_ALPHA_COLOR = new Color(1.0f,1.0f,1.0f,0.50f);
	/// <summary>
	/// Channels above 1 brighten whatever this colour modulates.
	/// </summary>
	public static Color HIGHLIGHT_COLOR = new Color(1.28f,1.28f,1.28f,1.0f);
	public static Color SCRATCH_HIGHLIGHT_COLOR = new Color(1.4f,1.4f,1.4f,1.0f);
	public static Color IN_USE_COLOR = new Color(0.7f,0.7f,0.7f,0.5f);
	public static Color DESC_BRIGHT = new Color(0.81f,0.81f,0.81f,1.0f);
	public static Color DESC_DARK = new Color(0.67f,0.57f,0.57f,1.0f);

	public static Color[] currencyColor = {new Color("#e9cb34")
		, new Color("#77d564")
		, new Color("#cc1d28")
		, new Color("#407fd8")
		, new Color("#a68d84")
	};

	public static Color[] GACHA_COLOR_RARITY = {new Color(1.0f,1.0f,1.0f,1.0f) //White (common)
		, new Color(0.25f,0.75f,0.25f,1.0f) // Green (uncommon)
		, new Color(0.35f,0.35f,1.0f,1.0f) // Blue (rare)
		, new Color(0.63f,0.35f,1.0f,1.0f) // Purple (exotic)
		, new Color(0.92f,0.63f,0.10f,1.0f) // Gold (radiant)
		, new Color(0.2f,0.85f,0.85f,1.0f) // Rainbow (celestial)
	};

	/// <summary>
	/// Rises from 0 toward N and reaches N/2 when level equals M. With N 0.25, level 8 and M 8 it
	/// gives 0.125.
	/// </summary>
	static public double asymptoteFunc(double N, double level, double M) {
		return N * (level/(level + M));
	}

	// Single Tap Ticket calculation function
	static public int TicketSlotFunction(int optionCount, long luckLevel) {
		float realSlot = 0.15f*luckLevel; // 1.5 slots per 10 levels
		int minSlot = Mathf.FloorToInt(0.1 * optionCount + realSlot + GD.Randf()); // 10% guaranteed + 1.5 per 10 levels, with random addition for volatility
		float THRESH = 0.25f + (float)Utils.asymptoteFunc(0.25, realSlot, 8.0); // Start at 25%, approach at most 50%; half of the extra is reached at 8 slots, then grows slowly.
		// Each slot from minSlot onward moves on with chance THRESH, and the first failed roll
		// ends the walk. If minSlot is already at optionCount−1 or beyond, the loop is skipped.
		// Example: luckLevel 0 and 10 options give minSlot 1 and THRESH 0.25, so slot 1 is chosen
		// with chance 0.75 and slot 2 with chance 0.1875.
		for (int i = minSlot; i < optionCount-1; i++) {
			if (GD.Randf() >= THRESH) return i;
		}
		return optionCount-1;
	}

	// Multi Tap Ticket calculation function
	static public int TicketMultiSlotFunction(int optionCount) {
		// Starts at slot 0, and each step moves on with chance 0.125, so slot 0 is chosen 87.5% of
		// the time.
		for (int i = 0; i < optionCount-1; i++) {
			if (GD.Randf() >= 0.125f) return i;
		}
		return optionCount-1;
	}

	public static void ClearAllChildren(Node container) {
		// Walking backwards keeps the indices of the remaining children valid while each child is
		// removed.
		for(int i = container.GetChildren().Count-1; i>= 0; i--) {
			var child = container.GetChild(i);
			container.RemoveChild(child);
			child.Free();
		}
	}

	static string[] romanNumerals10 = {"", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX"};

	internal static string GetRomanNumeral(long num) { // Returns blank for 0 and below
		if (num < 0) return "";
		string outVal = "";
		// Tens are written as repeated X, and the remainder 0..9 comes from the table. For
		// example, 24 becomes "XX" + "IV".
		while (num >= 10) {
			outVal += "X";
			num -= 10;
		}
		outVal += romanNumerals10[num];
		return outVal;
	}

	internal static void Modulate(CanvasItem item, float a) {
		item.Modulate = new Color(1, 1, 1, clamp(a,0,1));
	}

	internal static string FramesToTimeString(long remainingTimer, string separator = ":", bool useHours = true) {
		var displayStr = "";
		// Frames are divided by 30 to get whole seconds. For example, 111900 frames is 3730 s,
		// which gives "1:02:10". Without hours the minutes are not padded, so the same count gives
		// "62:10".
		var remainingSeconds = remainingTimer / 30;
		if (useHours) {
			var hours = remainingSeconds / 3600;
			remainingSeconds -= hours*3600;
			displayStr = $"{hours}{separator}";
		}
		var minutes = remainingSeconds / 60;
		var minutesStr = minutes < 10 && useHours ? $"0{minutes}" : $"{minutes}";
		var seconds = remainingSeconds % 60;
		var secondsStr = seconds < 10 ? $"0{seconds}" : $"{seconds}";
		displayStr = $"{displayStr}{minutesStr}{separator}{secondsStr}";
		return displayStr;
	}
	 
	static internal string TranslationReplace(string translationKey, long value) {
		// Every "$0" in the translated text is replaced.
		return TranslationServer.Translate(translationKey).ToString().Replace("$0",$"{value}");
	}
	static internal string TranslationReplace(string translationKey, string replaceString) {
		return TranslationServer.Translate(translationKey).ToString().Replace("$0",replaceString);
	}

	internal static float easeInQuart(float startSize, float targetSize, float t) {
		var t2 = t*t*t*t;
		return startSize + (targetSize - startSize) * t2;
	}
	internal static float easeOutCubicTrunc1p5(float a, float b, float t) {
		// Uses the same curve as easeOutCube, so t 0.5 gives 0.875.
		var t2 = 1-((1-t)*(1-t)*(1-t));
		return a + ((b - a) * t2);
	}
	internal static float easeInExpTrunc12(float a, float b, float t) {
		var maxVal = 1-Mathf.Pow(2,-12);
		// Subtracting 2^−12 and dividing by maxVal shifts and rescales the exponential so that t 0
		// gives exactly a and t 1 gives exactly b.
		var t2 = (Mathf.Pow(2,12*(t-1))-Mathf.Pow(2,-12))/maxVal;
		return a + ((b - a) * t2);
	}
	internal static float easeOutExpTrunc10(float a, float b, float t) {
		var maxVal = 1-Mathf.Pow(2,-10);
		// Normalised the same way as easeInExpTrunc12, so t 0 gives a and t 1 gives b.
		var t2 = 1-((Mathf.Pow(2,-10*t)-Mathf.Pow(2,-10))/maxVal);
		return a + ((b - a) * t2);
	}
}
