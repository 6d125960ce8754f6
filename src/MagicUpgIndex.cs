/// <summary>
/// Magic upgrade slots numbered 0 to 8, so the trailing ___LEN equals 9, usable as an array size.
/// </summary>
public enum MagicUpgIndex
{
  MagicFireDarts = 0,
  MagicGoldenDarts = 1,
  MagicSparkieChapter = 2,
  MagicAlchemicChapter = 3,
  MagicFrictionlessGears = 4,
  MagicMouseySynergy = 5,
  MagicArcaneDarts = 6,
  MagicPoisonDarts = 7,
  MagicUniversalSlayer = 8,
  ___LEN
}
