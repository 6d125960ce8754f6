/*
 * Animates a card dealt into the hand, moving it from a start to a goal position while flipping it
 * face up, then optionally sliding it to a sorted slot and finally shrinking it away. mode selects
 * the phase: 0 moves and flips, 1 holds or plays the sort arc, and 2 shrinks and frees the node.
 * Cards order by val, then by suit.
 */
using Godot;

using System;



public partial class CardToHand : Node2D, IComparable

{

    public const float MOVE_DURATION = 1.25f;

    public const float EXIT_DURATION = 0.25f;
	public const float SORT_DURATION = 0.5f;



    [Export] private Sprite2D cardFront;

    [Export] private Sprite2D cardBack;



    public Vector2 startPosition;

    public Vector2 goalPosition;



    public int val;

    public int suit;


    private bool sorting = false;
    private float sortTime = -1f; // this is here so cards are given a second pause
    private float sortDestinationX;
    private int sortedIndex;
    // mode: 0 = move
    // mode: 1 = wait
    // mode: 2 = exit

    private float time;
    public int mode;



	public void AssignData(Vector2 localStartPosition, Vector2 localEndPosition, Texture2D cardBackTex, Texture2D cardFrontTex, int val, int suit)

	{

        this.val = val;

        this.suit = suit;

        cardBack.Texture = cardBackTex;

        cardFront.Texture = cardFrontTex;

        startPosition = localStartPosition;

        goalPosition = localEndPosition;

        Position = localStartPosition;

	}



    public override void _Ready()

    {

    }



    public override void _Process(double delta)

    {

        // sortTime advances in every mode, so a sort marked during the move already has its delay
        // counting down.
        sortTime += (float)delta;

        if (mode == 0) {

            time += (float)delta / MOVE_DURATION;

            if (time > 1f) {

                time = 1f;

                mode = 1;

            }

            if (cardBack.Visible && time >= 0.5) {

                cardBack.Visible = false;

                cardFront.Visible = true;

            }

            float time2 = Mathf.Max(0f, time - 0.16f);

            // The X scale is 1 until time 0.16, reaches 0 at time 0.41 (time2 = 0.25), and returns
            // to 1 at time 0.66, giving the flip squash.
            float scale = Mathf.Min(1f, 16f * (EXIT_DURATION - time2) * (EXIT_DURATION - time2));

            Scale = new Vector2(scale, 1f);

            Position = Utils.smoothstep(startPosition, goalPosition, time);

            return;

        } else if (mode == 1) {
            if (sorting) {
                float t = Utils.clamp(sortTime / SORT_DURATION, 0f, 1f);
                float s = (sortDestinationX > goalPosition.X) ? 1 : -1;
                // The Y coordinate is only the arc 100·s·(t − t²), which peaks at 25 units when t
                // = 0.5 and ends at 0. It goes toward positive Y when moving right and negative Y
                // when moving left.
                Position = new Vector2(Utils.smoothstep(goalPosition.X, sortDestinationX, t), (s * 25f * 4f * (t - (t * t))));
                return;
            }
        } else if (mode == 2) {

            time -= (float)delta / EXIT_DURATION;

            if (time < 0f) {

                time = 0f;

                QueueFree();

            }

            float pos = Mathf.Min(1f, time);

            Scale = new Vector2(pos, pos);

        }

    }



    public void StartExit(float delay)

    {

        mode = 2;

        // Scale is min(1, time), so the card stays full size for delay·sortedIndex seconds and
        // then shrinks over 0.25 s. For example, delay 0.1 at index 3 gives a 0.3 s hold.
        time = 1f + delay * (sortedIndex);

    }



    public int CompareTo(object obj)

    {
		// Null and non-card objects compare as smaller than this card.
		if (obj == null) return 1;
	
		if (obj is not CardToHand other)
			return 1;
		
		if (val == other.val) {
            return suit.CompareTo(other.suit);
        } else {
			return val.CompareTo(other.val);
		}
    }


    public override string ToString()
    {
        // suit must be 0 to 4; other values throw an index exception.
        string suitSybmol = new string[]{"♢", "♡", "♧", "♤", "⭐"}[suit];

        return (val + 1).ToString() + suitSybmol;
    }


    internal void MarkSort(int i)
    {
        sortedIndex = i;
        sortDestinationX = i * 45;
        // A card already at its slot X skips the arc.
        if (sortDestinationX == goalPosition.X) {
            return;
        }
        sorting = true;
        // Starting at −1.35 holds t at 0 for 1.35 s before the 0.5 s slide.
        sortTime = -1.35f;
    }
}
