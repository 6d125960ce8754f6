/// <summary>
/// Callback contract that hands implementers a jackpot value as an int.
/// </summary>
public interface JackpotListener
{
    void OnJackpot(int jackpot);
}
