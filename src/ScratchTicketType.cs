/// <summary>
/// Scratch tickets by their index; the regular ticket, always unlocked, is ticket 0.
/// </summary>
internal enum ScratchTicketType
{
	Regular = 0,
}
