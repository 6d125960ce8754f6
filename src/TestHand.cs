/*
 * When the node is ready, prints the result of CardScore.SortAndCalculateHandScore for six fixed
 * five-card hands. Card values and suits come from the enums' declaration order, so ACE is 0 and
 * KING is 12, and the suits run from DIAMOND 0 to STAR 4. Several hands are listed out of rank
 * order, so the sort step is exercised too.
 */
using Godot;

public partial class TestHand : Node
{
    public enum Card
    {
        ACE,
        TWO,
        THREE,
        FOUR,
        FIVE,
        SIX,
        SEVEN,
        EIGHT,
        NINE,
        TEN,
        JACK,
        QUEEN,
        KING,
    }
    public enum Suit
    {
        DIAMOND,
        HEART,
        CLUB,
        SPADE,
        STAR,
    }
    public override void _Ready()
    {
        // Ace through five, all diamonds, with the four and five swapped.
        GD.Print(
            CardScore.SortAndCalculateHandScore(
                [
                    TestCard.of(Card.ACE, Suit.DIAMOND),
                    TestCard.of(Card.TWO, Suit.DIAMOND),
                    TestCard.of(Card.THREE, Suit.DIAMOND),
                    TestCard.of(Card.FIVE, Suit.DIAMOND),
                    TestCard.of(Card.FOUR, Suit.DIAMOND),
                ]
            )
        );
        // Ace with ten through king, all diamonds; these form a run only if the ace ranks above
        // the king.
        GD.Print(
            CardScore.SortAndCalculateHandScore(
                [
                    TestCard.of(Card.ACE, Suit.DIAMOND),
                    TestCard.of(Card.KING, Suit.DIAMOND),
                    TestCard.of(Card.QUEEN, Suit.DIAMOND),
                    TestCard.of(Card.JACK, Suit.DIAMOND),
                    TestCard.of(Card.TEN, Suit.DIAMOND),
                ]
            )
        );
        // Same ranks as the previous hand, but the ten is a STAR, so the suits no longer all
        // match.
        GD.Print(
            CardScore.SortAndCalculateHandScore(
                [
                    TestCard.of(Card.ACE, Suit.DIAMOND),
                    TestCard.of(Card.KING, Suit.DIAMOND),
                    TestCard.of(Card.JACK, Suit.DIAMOND),
                    TestCard.of(Card.QUEEN, Suit.DIAMOND),
                    TestCard.of(Card.TEN, Suit.STAR),
                ]
            )
        );
        // Three through seven in mixed suits, listed out of order.
        GD.Print(
            CardScore.SortAndCalculateHandScore(
                [
                    TestCard.of(Card.THREE, Suit.DIAMOND),
                    TestCard.of(Card.FIVE, Suit.HEART),
                    TestCard.of(Card.SEVEN, Suit.DIAMOND),
                    TestCard.of(Card.SIX, Suit.DIAMOND),
                    TestCard.of(Card.FOUR, Suit.STAR),
                ]
            )
        );
        // Two aces, two queens and a king.
        GD.Print(
            CardScore.SortAndCalculateHandScore(
                [
                    TestCard.of(Card.ACE, Suit.DIAMOND),
                    TestCard.of(Card.KING, Suit.DIAMOND),
                    TestCard.of(Card.ACE, Suit.STAR),
                    TestCard.of(Card.QUEEN, Suit.DIAMOND),
                    TestCard.of(Card.QUEEN, Suit.STAR),
                ]
            )
        );
        // Two aces and three queens.
        GD.Print(
            CardScore.SortAndCalculateHandScore(
                [
                    TestCard.of(Card.ACE, Suit.DIAMOND),
                    TestCard.of(Card.QUEEN, Suit.HEART),
                    TestCard.of(Card.ACE, Suit.STAR),
                    TestCard.of(Card.QUEEN, Suit.DIAMOND),
                    TestCard.of(Card.QUEEN, Suit.STAR),
                ]
            )
        );
    }
}
