/// <summary>
/// Values are implicit and positional, counting from zero. Inserting a member shifts every later
/// number, so new members go at the end, as COMPLETE_NG_PLUS does.
/// </summary>
enum Achievement
{
    // Red bullseyes
    BULLSEYE_RED,

    // Purple bullseyes
    BULLSEYE_PURPLE,

    // Blue bullseyes
    BULLSEYE_BLUE,

    // Yellow bullseyes
    BULLSEYE_YELLOW,

    // Green bullseyes
    BULLSEYE_GREEN,

    // Orange Bullseyes
    BULLSEYE_ORANGE,

    // Royal bullseyes
    BULLSEYE_ROYAL,

    //// TIER 0, AKA "FREEBIES"

    // Break the glass cover/timer off the tutorial.  You may be bad at games like me.
    BOTTLE_GLASS_BREAK,

    // Hit the bell to flip the switch on the bottle timer
    BOTTLE_METAL_HIT,

    // Summon the Magic Mouse
    HIRE_MAGIC_MOUSE,

    // Summon The Rattling Gunner
    HIRE_RATTLING_GUNNER,

    // Complete World 0
    DEFEAT_SHADOW_MODE,

    //// TIER 1

    // Unlock the scratch cards
    UNLOCK_SCRATCH,

    // Win a jackpot ((after W0))
    JACKPOT_ORANGE,   // Orange jackpot
    JACKPOT_GREEN,    // Green jackpot
    JACKPOT_PURPLE,   // Purple jackpot
    JACKPOT_BLUE,     // Blue jackpot
    JACKPOT_GREY,     // Grey Jackpot

    // Gain 10,000 Tickets (that number doesn't show up anywhere, you never see it, its just a mystery).
    TEN_THOUSAND_TICKET,

    // Summon Abbacus Frog (under "Alchemy/Rituals machines")
    HIRE_ABACUS_FROG,

    // Summon the Accountant Toad
    HIRE_ACCOUNTANT_TOAD,

    //// TIER 2
    // Unlock Pachi
    UNLOCK_PACHI,

    // Summon the Babarians (Bubba)
    HIRE_BUBBA,

    // Summon the Poker Pirates
    HIRE_POKER_PIRATE,

    // Get a red die
    RED_DICE_GET,

    // Get a blue die
    BLUE_DICE_GET,

    // Get a green die
    GREEN_DICE_GET,

    // Get a triple in a game of poker, or a royal flush
    TRIPS_OR_BETTER,

    //// TIER 3

    // Unlock sushi shakers
    UNLOCK_SUSHI,

    // Summon the Janitor
    HIRE_THE_JANITOR,

    // Summon Poppy the Snail
    HIRE_POPPY,

    // Get at least 30 million dollars from one spin on the wheel of fortune
    WHEEL_TOP_PRIZE,

    // Unlock Magical Gachapon
    UNLOCK_GACHA,

    // Summon Trash Duck
    HIRE_TRASH_DUCK,

    // Summon Gumball Goose
    HIRE_GUMBALL_GOOSE,

    // Get a blue gacha item
    GET_BLUE_GACHA,

    // Get a purple gacha item
    GET_PURPLE_GACHA,

    // Get an orange gacha item
    GET_ORANGE_GACHA,

    // Get a pearlescent gacha item
    GET_PEARLESCENT_GACHA,

    // Unlock the sixth room
    UNLOCK_THE_SIXTH_ROOM,

    // Extra bullseyes of wacky colours
    BULLSEYE_10,

    BULLSEYE_11,

    BULLSEYE_12,

    BULLSEYE_13,

    BULLSEYE_14,

    BULLSEYE_15,

    BULLSEYE_16,

    BULLSEYE_17,

    BULLSEYE_18,

    BULLSEYE_19,

    COMPLETE_NG_PLUS
}
