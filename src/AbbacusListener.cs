/// <summary>
/// Implementers get OnTicketChange with the index of the ticket that changed.
/// </summary>
public interface AbbacusListener
{
    void OnTicketChange(int ticketIndex);
}
