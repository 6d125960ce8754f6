/// <summary>
/// Six outcome codes, with SUCCESS first and UNKNOWN last.
/// </summary>
enum FunctionResult
{
    SUCCESS,
    USERNAME,
    GAME_OWN,
    GAME_TIME,
    ALREADY_CLAIMED,
    UNKNOWN
}
