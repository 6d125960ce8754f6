/// <summary>
/// Twenty secrets in five groups of four (A to D): Darts, Scratch, Pachi, Sushi and Gacha at 0, 4,
/// 8, 12 and 16, so group start is four times the group and ___LEN is 20.
/// </summary>
public enum SecretIndex
{
  SecretDartsA = 0,
  SecretDartsB = 1,
  SecretDartsC = 2,
  SecretDartsD = 3,
  SecretScratchA = 4,
  SecretScratchB = 5,
  SecretScratchC = 6,
  SecretScratchD = 7,
  SecretPachiA = 8,
  SecretPachiB = 9,
  SecretPachiC = 10,
  SecretPachiD = 11,
  SecretSushiA = 12,
  SecretSushiB = 13,
  SecretSushiC = 14,
  SecretSushiD = 15,
  SecretGachaA = 16,
  SecretGachaB = 17,
  SecretGachaC = 18,
  SecretGachaD = 19,
  ___LEN = 20,
}
