/*
 * Shows a card sprite in a pachinko bucket that grows in from a tenth of full size over 0.36 s and
 * then keeps bobbing vertically around centerPos. SetPressData must run before
 * SetPositionFromBucket, because the latter reads slot and sizes the button it creates. Pressing
 * that button hands the card and its slot to the CardController.
 */
using Godot;




public partial class CardStatic : Sprite2D, BucketItem

{

    private const int bucketSideBlockRadius = 3;



    private float scaleTimer;

    private float sineTimer;

    public Vector2 centerPos;



    private CardController cardController;

    private int slot;

    private TextureButton pressButton;

    public Texture2D[] cardBacks;



    private const float SINE_MOVEMENT = 3f;

    private const float SCALE_DURATION = 0.36f;



    public override void _Ready()

    {

        Scale = new Vector2(0.1f, 0.1f);

        scaleTimer = 0f;

        // A random start phase in [0,1] keeps several cards from bobbing in unison.
        sineTimer = GD.Randf();

    }



    public override void _Process(double delta)

    {

        if (scaleTimer < 1f) {

            scaleTimer += (float)delta / SCALE_DURATION;

            if (scaleTimer > 1f) {

                scaleTimer = 1f;

            }

            // smoothstep eases the scale from 0.1 to 1 as scaleTimer runs from 0 to 1.
            float pos = Utils.smoothstep(0.1f, 1f, scaleTimer);

            Scale = new Vector2(pos, pos);

        }

        sineTimer += (float)delta;

        Position = centerPos + new Vector2(0f, Mathf.Sin(sineTimer) * SINE_MOVEMENT);

    }

    

    internal void SetPressData(CardController cardController, int slot)

    {

        this.cardController = cardController;

        this.slot = slot;

        pressButton = new TextureButton();

        AddChild(pressButton);

        pressButton.Pressed += OnPress;

    }



    public override void _ExitTree()

    {

        if (pressButton != null) {

            pressButton.Pressed -= OnPress;

        }

    }



    private void OnPress()

    {

        cardController.MoveCard(this, this.slot);

    }



    public void SetPositionFromBucket(PachinkoData pachinkoData)

    {

        // If the bucket's inner width (spacingWidth minus both side blocks) is narrower than the
        // first back, the second back is used and shifted 6 units lower; e.g. spacingWidth 30,
        // width 26: 24 < 26 gives index 1 and a y offset of 15.
        int ind = (pachinkoData.spacingWidth - (bucketSideBlockRadius * 2) < cardBacks[0].GetWidth()) ? 1 : 0;

        Texture = cardBacks[ind];

        Vector2 newPos = pachinkoData.bucketPositions[slot] + 

            new Vector2(pachinkoData.spacingWidth / 2, 9 + (ind * 6));

        Position = newPos;

        centerPos = newPos;

        pressButton.Size = Texture.GetSize();

        // Offsetting by half the size centres the button on the node origin.
        pressButton.Position = -1f * pressButton.Size / 2f;

    }
}
