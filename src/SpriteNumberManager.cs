/*
 * Turns short number strings into glyph placements on per-font sprite-sheet textures. A static
 * table gives each font 19 glyph slots laid out left to right in its texture: digits 0–9, then
 * dot, K, M, B, T, E, comma, the extra symbol and plus. StringToIndexArray maps characters to
 * those slots, and ProcessIndexArray turns the slots into source rectangles and destination
 * offsets. _Ready must run first, because ProcessIndexArray reads each font's texture from the
 * static array it fills, at the same index as the layout table.
 */
using Godot;
using System.Collections.Generic;

public partial class SpriteNumberManager : Node
{
	/// <summary>
	/// Everything needed to draw one string: for each glyph, its source x and width in the texture
	/// and its x offset from the string's left edge; h is the full texture height, used for every
	/// glyph.
	/// </summary>
	public class FontRenderData
	{
		public int[] x;
		public int[] w;
		public int h;
		public float[] o;

		public Texture2D font;
		public float totalWidth;

		public FontRenderData(Texture2D font, int[] x, int[] w, int h, float[] o, float totalWidth)
		{
			this.font = font;
			this.x = x;
			this.w = w;
			this.h = h;
			this.o = o;
			this.totalWidth = totalWidth;
		}
	}

	/// <summary>
	/// Layout of one font: source x and width for each of the 19 glyph slots, where slots a font
	/// does not define stay 0.
	/// </summary>
	private class NumberData
	{
		public int[] x;
		public int[] w;

		public NumberData(int[] x, int[] w)
		{
			this.x = x;
			this.w = w;
		}
	}

	public const char PLUS_SYMBOL_CHAR = '+'; // last named constant is plus, basically "notation +1" so to speak
	public const char EXTRA_SYMBOL_CHAR = 'i';

	[Export] public Texture2D[] fontTexArray;
	public static Texture2D[] sFontTexArray;

	/// <summary>
	/// Indexed by font index, which must match the position of the same font's texture in
	/// fontTexArray.
	/// </summary>
	private static NumberData[] sFontDataArray = new NumberData[]
	{
		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		FontWithExtra(12, 4, 6, 13, 16, 12, 14, 12, 6, 20),
		Font(12, 4, 6, 13, 16, 12, 14, 12, 6),
		Font(12, 4, 6, 13, 16, 12, 14, 12, 6),
		Font(12, 4, 6, 13, 16, 12, 14, 12, 6),
		Font(12, 4, 6, 13, 16, 12, 14, 12, 6),

		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		FontWithExtra(12, 4, 6, 13, 16, 12, 14, 12, 6, 20),
		Font(12, 4, 6, 13, 16, 12, 14, 12, 6),
		Font(12, 4, 6, 13, 16, 12, 14, 12, 6),
		Font(12, 4, 6, 13, 16, 12, 14, 12, 6),
		Font(12, 4, 6, 13, 16, 12, 14, 12, 6),

		// 20
		NumberOnlyFont(8, 2), // bracket font
		NumberOnlyFont(11, 2), // bigger bracket font
		NumberOnlyFont(16, 4),
		Font(18, 4, 9, 21, 24, 19, 23, 18, 9),
		Font(12, 4, 6, 13, 16, 12, 14, 12, 6), // reduced for modifiers

		// 25
		Font(12, 4, 6, 13, 16, 12, 14, 12, 6), // reduced for modifiers
		NumberOnlyFont(12, 4), // colon font
		NumberOnlyFont(12, 4), // discount font
		NumberOnlyFont(12, 4), // generic small font, replacing CounterSmallBack
		NumberOnlyFontWithDot(12, 4, 6), // strength font

		// 30
		NumberOnlyFont(9, 1), // unused?
		NumberOnlyFont(9, 1), // level multiZzz font
		NumberOnlyFont(9, 1), // reduced for modifiers
		NumberOnlyFont(9, 1), // reduced for modifiers
		NumberOnlyFont(9, 1), // reduced for modifiers

		FontWithExtra(12, 4, 6, 13, 16, 12, 14, 12, 6, 24), // orange xxx font
		FontWithExtra(12, 4, 6, 13, 16, 12, 14, 12, 6, 18), // greyish xxx font
		FontWithExtra(12, 4, 6, 13, 16, 12, 14, 12, 6, 20), // green xxx font
		FontWithExtra(12, 4, 6, 13, 16, 12, 14, 12, 6, 22), // blue xxx font
		NumberOnlyFont(9, 1), // reduced for modifiers

		// 40
		NumberOnlyFont(9, 1), // reduced for modifiers
		NumberOnlyFont(9, 1), // reduced for modifiers
		FontWithExtraPlus(18, 4, 9, 21, 24, 19, 23, 18, 9, 44, 28),
		FontWithExtraPlus(12, 4, 6, 13, 16, 12, 14, 12, 6, 22, 17),
		FontWithExtraPlus(12, 4, 6, 13, 16, 12, 14, 12, 6, 24, 17),

		// 45
		Font(12, 4, 6, 13, 16, 12, 14, 0, 6), // life indicator font
		NumberOnlyFontWithDot(40, 0, 21),
		FontWithExtraPlus(18, 4, 9, 21, 24, 19, 23, 18, 9, 46, 26)
	};

	/// <summary>
	/// Fills only the ten digit slots, regularWidth apart, with digit 1 narrower by oneOffset; for
	/// (8, 2), digit 1 sits at x 8 with width 6 and digit 9 at x 72. Other slots stay zero width,
	/// so those characters draw nothing but still add spacing.
	/// </summary>
	private static NumberData NumberOnlyFont(int regularWidth, int oneOffset)
	{
		int[] offsetArray = new int[19];
		int[] widthArray = new int[19];

		for (int i = 0; i < 10; i++)
		{
			offsetArray[i] = i * regularWidth;
			widthArray[i] = i == 1 ? regularWidth - oneOffset : regularWidth;
		}

		return new NumberData(offsetArray, widthArray);
	}

	/// <summary>
	/// Same digits, plus a dot right after digit 9: for (40, 0, 21) the dot starts at x 400 and is
	/// 21 wide.
	/// </summary>
	private static NumberData NumberOnlyFontWithDot(int regularWidth, int oneOffset, int dotSize)
	{
		int[] offsetArray = new int[19];
		int[] widthArray = new int[19];

		for (int i = 0; i < 10; i++)
		{
			offsetArray[i] = i * regularWidth;
			widthArray[i] = i == 1 ? regularWidth - oneOffset : regularWidth;
		}

		int[] extra = new int[] { dotSize };

		int offset = 10 * regularWidth;

		for (int i = 0; i < extra.Length; i++)
		{
			offsetArray[i + 10] = offset;
			widthArray[i + 10] = extra[i];

			offset += extra[i];
		}

		return new NumberData(offsetArray, widthArray);
	}

	/// <summary>
	/// Symbol glyphs follow the digits back to back in slot order; for (18, 4, 9, 21, ...) the dot
	/// starts at 180, K at 189 and M at 210. The extra and plus slots stay zero width.
	/// </summary>
	private static NumberData Font(int regularWidth, int oneOffset, int dotSize, int kSize, int mSize, int bSize, int tSize, int eSize, int commaSize)
	{
		int[] offsetArray = new int[19];
		int[] widthArray = new int[19];

		for (int i = 0; i < 10; i++)
		{
			offsetArray[i] = i * regularWidth;
			widthArray[i] = i == 1 ? regularWidth - oneOffset : regularWidth;
		}

		int[] extra = new int[] { dotSize, kSize, mSize, bSize, tSize, eSize, commaSize };

		int offset = 10 * regularWidth;

		for (int i = 0; i < extra.Length; i++)
		{
			offsetArray[i + 10] = offset;
			widthArray[i + 10] = extra[i];

			offset += extra[i];
		}

		return new NumberData(offsetArray, widthArray);
	}

	/// <summary>
	/// As Font, with slot 17 placed right after the comma.
	/// </summary>
	private static NumberData FontWithExtra(int regularWidth, int oneOffset, int dotSize, int kSize, int mSize, int bSize, int tSize, int eSize, int commaSize, int extraSize)
	{
		int[] offsetArray = new int[19];
		int[] widthArray = new int[19];

		for (int i = 0; i < 10; i++)
		{
			offsetArray[i] = i * regularWidth;
			widthArray[i] = i == 1 ? regularWidth - oneOffset : regularWidth;
		}

		int[] extra = new int[] { dotSize, kSize, mSize, bSize, tSize, eSize, commaSize, extraSize };

		int offset = 10 * regularWidth;

		for (int i = 0; i < extra.Length; i++)
		{
			offsetArray[i + 10] = offset;
			widthArray[i + 10] = extra[i];

			offset += extra[i];
		}

		return new NumberData(offsetArray, widthArray);
	}

	/// <summary>
	/// As FontWithExtra, with the plus glyph in slot 18 after the extra one.
	/// </summary>
	private static NumberData FontWithExtraPlus(int regularWidth, int oneOffset, int dotSize, int kSize, int mSize, int bSize, int tSize, int eSize, int commaSize, int extraSize, int plusSize)
	{
		int[] offsetArray = new int[19];
		int[] widthArray = new int[19];

		for (int i = 0; i < 10; i++)
		{
			offsetArray[i] = i * regularWidth;
			widthArray[i] = i == 1 ? regularWidth - oneOffset : regularWidth;
		}

		int[] extra = new int[] { dotSize, kSize, mSize, bSize, tSize, eSize, commaSize, extraSize, plusSize };

		int offset = 10 * regularWidth;

		for (int i = 0; i < extra.Length; i++)
		{
			offsetArray[i + 10] = offset;
			widthArray[i + 10] = extra[i];

			offset += extra[i];
		}

		return new NumberData(offsetArray, widthArray);
	}

	/// <summary>
	/// Publishes the exported textures to the static array the static methods read; with several
	/// instances, the last one to become ready wins.
	/// </summary>
	public override void _Ready()
	{
		sFontTexArray = fontTexArray;
	}

	/// <summary>
	/// Characters with no slot, such as spaces, minus signs or lowercase k, are skipped, so the
	/// list can be shorter than the input.
	/// </summary>
	public static List<int> StringToIndexArray(string input)
	{
		List<int> indexList = new List<int>();

		foreach (var c in input)
		{
			if (c >= '0' && c <= '9')
				indexList.Add(c - '0');
			else if (c == '.')
				indexList.Add(10);
			else if (c == 'K')
				indexList.Add(11);
			else if (c == 'M')
				indexList.Add(12);
			else if (c == 'B')
				indexList.Add(13);
			else if (c == 'T') 
				indexList.Add(14);
			else if (c == 'E')
				indexList.Add(15);
			else if (c == ',')
				indexList.Add(16);
			else if (c == EXTRA_SYMBOL_CHAR)
				indexList.Add(17);
			else if (c == PLUS_SYMBOL_CHAR)
				indexList.Add(18);
		}

		return indexList;
	}
	/// <summary>
	/// Each glyph's offset is the running sum of earlier widths plus spacing. For font 0, spacing 2
	/// and slots 1, 10, 5 ("1.5"): widths 14, 9, 18, offsets 0, 16, 27, total 45.
	/// </summary>
	public static FontRenderData ProcessIndexArray(int fontIndex, List<int> indexList, float spacing)
	{
		int[] xArray = new int[indexList.Count];
		int[] wArray = new int[indexList.Count];
		float[] oArray = new float[indexList.Count];
		float totalWidth = 0.0f;

		for (int i = 0; i < indexList.Count; i++)
		{
			xArray[i] = sFontDataArray[fontIndex].x[indexList[i]];
			wArray[i] = sFontDataArray[fontIndex].w[indexList[i]];

			oArray[i] = totalWidth;
			totalWidth += wArray[i] + spacing;
		}

		// Drops the spacing added after the last glyph; for an empty list this leaves totalWidth
		// at -spacing.
		totalWidth -= spacing;

		Texture2D tex = sFontTexArray[fontIndex];
		// Glyph height comes from the whole texture, so each sheet is treated as a single row of
		// glyphs.
		int h = tex.GetHeight();

		return new FontRenderData(tex, xArray, wArray, h, oArray, totalWidth);
	}
}
