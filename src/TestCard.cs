/*
 * Builds a card from a value and a suit taken from the TestHand enums.
 */
using Godot;

public partial class TestCard : CardToHand
{
    public TestCard(int val, int suit)
    {
        this.val = val;
        this.suit = suit;
    }

    public static TestCard of(TestHand.Card val, TestHand.Suit suit)
    {
        return new TestCard((int)val, (int)suit);
    }
}
