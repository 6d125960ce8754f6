/// <summary>
/// Tutorial counters implicitly numbered 0 to 20, from TUTORIAL_JACKPOT to TUTORIAL_EXTRA_C;
/// ___LENGTH therefore equals 21 and can size a per-tutorial array, and any member inserted
/// mid-list shifts the values of all members after it.
/// </summary>
public enum TutorialCounter
{
  TUTORIAL_JACKPOT,
  TUTORIAL_GOLDEN_DART,
  TUTORIAL_DICE_SHOW,
  TUTORIAL_DICE_ROLL_RED,
  TUTORIAL_DICE_ROLL_BLUE,
  TUTORIAL_DICE_ROLL_GREEN,

  TUTORIAL_SUSHI_BTN,
  TUTORIAL_COMPANION_DARTS_A,
  TUTORIAL_COMPANION_DARTS_B,
  TUTORIAL_TRIAL_MODE,

  TUTORIAL_COMPANION_FROG_A,
  TUTORIAL_COMPANION_FROG_B,
  TUTORIAL_GACHA_DRAWER,
  TUTORIAL_SHOP,
  TUTORIAL_ORANGE_TICKET,
  TUTORIAL_BACK_TO_DARTS,
  TUTORIAL_GOLD_PICKUP,
  TUTORIAL_DART_THROW,
  TUTORIAL_SUSHI_INSTRUCTIONS,
  TUTORIAL_DART_SECRET_SHOP,
  TUTORIAL_EXTRA_C,


  ___LENGTH,
}
