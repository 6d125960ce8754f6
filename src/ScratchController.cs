/*
 * Implements a scratch-card surface. Pointer positions are made relative to this node, filled in
 * at 6-pixel steps and stamped into a brush mask drawn inside a SubViewport; that viewport's
 * texture feeds the hidden group's shader as "maskInput". A tile waits in remainingElementPosList
 * until a stamp lands within its touch radius of one of its centers. The tile then moves to
 * currentElement and is activated in the mask, and stamps erase its centers. When no centers are
 * left, its hidden sprites move to revealGroup, linked tiles are unlocked and scratchGameMode is
 * told. The viewport renders only on frames with input and is disabled after three idle frames.
 */
using Godot;
using System;
using System.Collections.Generic;

public partial class ScratchController : Node2D
{
	[Export]
	private SubViewport subViewport;
	[Export]
	public ScratchActiveElementsDraw activeElementsMask;
    [Export]
	private ScratchBrushDraw drawMask;
	[Export]
	private Sprite2D prevDraw;
	[Export]
	public Node2D regGroup;
	[Export]
	public NinePatchRect background;
	[Export]
	public CanvasGroup hiddenGroup;
	[Export]
	public ScratchGameMode scratchGameMode;
	[Export]
	public Node2D revealGroup;

	/// <summary>
	/// Last stamped point, where the next stroke's interpolation starts.
	/// </summary>
	private Vector2 lastPosition;
	/// <summary>
	/// Set whenever the action is released, so the first point of a new press is stamped alone
	/// instead of being joined to the old stroke.
	/// </summary>
	private bool justStarted = false;
	private const float DIST_STEP = 6f;
	/// <summary>
	/// Compared against DistanceSquaredTo to avoid square roots: 6 * 6 = 36.
	/// </summary>
	private const float DIST_SQ = DIST_STEP*DIST_STEP;
	public bool gameOver = false;
	private float framesSinceScratch = 0;
	private float framesSinceInput = 0;


	/// <summary>
	/// Tiles that are unlocked but not yet touched.
	/// </summary>
	public List<ElementData> remainingElementPosList = new();
	private List<ElementData> currentElement = new();
	/// <summary>
	/// Indexed by the values in ElementData.toReveal; a slot becomes null once that tile has been
	/// shown.
	/// </summary>
	public List<ElementData> notVisibleElementPosList = new();
	/// <summary>
	/// Per-tile record; centers are the points that must all be scratched away, and the touch
	/// radius is squared once here (20 becomes 400).
	/// </summary>
	public class ElementData{
		public Vector2 position;
		public List<Vector2> centers;
		public int id;
		public int shape;
		public int sqTouchRadius;
		public int[] toReveal;
		public Sprite2D toDarken;

		public Sprite2D[] hiddenElements;
		public Sprite2D toHighlight;
		public ScratchRevealHighlight revealHighlight;
		public List<ScratchParticleFx> scratchFxList;

		public bool canBeActive;
		public ElementData(Vector2 position, List<Vector2> centers, int id, int shape, int touchRadius, int[] toReveal, Sprite2D toDarken, Sprite2D[] hiddenElements, Sprite2D toHighlight, ScratchRevealHighlight revealHighlight, List<ScratchParticleFx> scratchFxList){
			this.position = position;
			this.centers = centers;
			this.id = id;
			this.shape = shape;
			this.sqTouchRadius = touchRadius*touchRadius;
			this.toReveal = toReveal;
			this.toDarken = toDarken;
			this.hiddenElements = hiddenElements;
			this.toHighlight = toHighlight;
			this.revealHighlight = revealHighlight;
			this.scratchFxList = scratchFxList;

			this.canBeActive = false;
		}
	}




    /// <summary>
    /// Waits for a drawn frame, then gives this instance its own copy of the material so setting
    /// maskInput does not touch other users of the shared resource.
    /// </summary>
    public override async void _Ready()
	{
		await ToSignal(RenderingServer.Singleton, RenderingServer.SignalName.FramePostDraw);
		hiddenGroup.Material = (ShaderMaterial)hiddenGroup.Material.Duplicate(false);
		((ShaderMaterial)hiddenGroup.Material).SetShaderParameter("maskInput", subViewport.GetTexture());
	}
	public override void _Input(InputEvent inputEvent)
	{
		// Hidden controllers ignore all input.
		if (!IsVisibleInTree()){return;}

		Vector2 tempNewMousePosition;
		if (inputEvent is InputEventMouseButton inputEventMouseButton){
			tempNewMousePosition = inputEventMouseButton.Position - GlobalPosition;
		} else if (inputEvent is InputEventMouseMotion inputEventMouseMotion){
			tempNewMousePosition = inputEventMouseMotion.Position - GlobalPosition;
		} else {
			tempNewMousePosition = GetViewport().GetMousePosition() - GlobalPosition;
		}
		// The pressed state comes from the action rather than the event, so any event type can
		// continue or end a stroke.
		processInput(Input.IsActionPressed("DartThrow"), tempNewMousePosition);
	}

	private void processInput(bool isClick, Vector2 newMousePosition)
	{
		if (!isClick){
			AudioManager.SetScratch(false);
			justStarted = true;
			return;
		}

		// Before a stroke continues, what the viewport already shows is baked into prevDraw if the
		// brush mask asks for a reset.
		if (drawMask.requiresReset()){
			resetBrush();
		}

		float distance = (newMousePosition - lastPosition).Length();

		bool hitElement = false;
		if (!justStarted){
			Vector2 direction = (newMousePosition - lastPosition).Normalized();
			while (lastPosition.DistanceSquaredTo(newMousePosition) > DIST_SQ){
				lastPosition += direction * DIST_STEP;
				hitElement |= scratchPos(lastPosition);
			}
		}
		hitElement |= scratchPos(newMousePosition);

		// Sound is switched on here and switched off by _Process after three frames without a hit.
		if (hitElement && !gameOver){
			AudioManager.SetScratch(hitElement && !gameOver);
			framesSinceScratch = 0;
		}
		if (!justStarted){
			// Pitch follows stroke speed: a 4-pixel move gives 0.5, and 8 pixels or more gives 1.
			AudioManager.SetScratchPitch(Utils.clamp(distance / 8f, 0.5f, 1f));
		}
		justStarted = false;
		lastPosition = newMousePosition;
		// Renders the mask for just this frame.
		subViewport.RenderTargetUpdateMode = SubViewport.UpdateMode.Once;
		framesSinceInput = 0;
	}



	/// <summary>
	/// Makes every remaining tile active at once, so later stamps skip checkRemaining.
	/// </summary>
	public void ActivateAll(){
		for (int i = 0; i < remainingElementPosList.Count; i++){
			ElementData currentActiveElement = remainingElementPosList[i];
			currentElement.Add(currentActiveElement);
			activeElementsMask.ActivateElement(currentActiveElement.shape, currentActiveElement.position);
		}
		remainingElementPosList.Clear();
	}



	/// <summary>
	/// Activates at most one tile per call and returns straight after RemoveAt, so the loops never
	/// continue over the changed list.
	/// </summary>
	private void checkRemaining(Vector2 position){
		for (int i = 0; i < remainingElementPosList.Count; i++){
			for (int j = remainingElementPosList[i].centers.Count-1; j >= 0; j--){
				if (position.DistanceSquaredTo(remainingElementPosList[i].centers[j]) < remainingElementPosList[i].sqTouchRadius){

					ElementData cElem = remainingElementPosList[i];
					currentElement.Add(cElem);
					remainingElementPosList.RemoveAt(i);
					
					// The tiles left in the remaining list are greyed so only the touched one
					// looks active.
					this.HideNonActiveTiles();
					if (cElem.toHighlight != null){
						cElem.toHighlight.SelfModulate = Utils.SCRATCH_HIGHLIGHT_COLOR;
					}

					// Earlier strokes are preserved as an image before the new tile is drawn into
					// the mask.
					resetBrush();
					activeElementsMask.ActivateElement(cElem.shape, cElem.position);
					
					AudioManager.SetScratch(true);
					return;
				}
			}
		}
	}

	// Shows the element that was previously hidden
	internal void ShowTileActive(int index){
		// Null check makes a second reveal of the same index do nothing.
		if (notVisibleElementPosList[index] != null){
			remainingElementPosList.Add(notVisibleElementPosList[index]);
			notVisibleElementPosList[index].toDarken.SelfModulate = Utils.DEFAULT_COLOR;
			notVisibleElementPosList[index].canBeActive = true;
			notVisibleElementPosList[index] = null;
		}
	}

	internal void HideNonActiveTiles(){
		for (int i = 0; i < remainingElementPosList.Count; i++){
			if (remainingElementPosList[i].toDarken != null){
				remainingElementPosList[i].toDarken.SelfModulate = Utils.INACTIVE_GREY_COLOR;
			}
		}
	}

	/// <summary>
	/// Runs when no tile is active; it ungreys tiles marked canBeActive.
	/// </summary>
	private void ResetActiveTiles(){
		for (int i = 0; i < remainingElementPosList.Count; i++){
			if (remainingElementPosList[i].toDarken != null){
				remainingElementPosList[i].toDarken.SelfModulate = remainingElementPosList[i].canBeActive ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;
			}
		}
	}



	private bool scratchPos(Vector2 position){
		bool hitElement = false;


		if (!gameOver){
			float brushSize = ScratchAdjustor.GetBrushSize();

			if (currentElement.Count == 0){
				checkRemaining(position);
			} else {
				// For brush 20: effects fire within 15 (sq 225), the hit sound counts within about
				// 26 (sq 675), and centers are erased within 24 (sq 576).
				float innerBrushSize = (brushSize * 0.75f);
				float innerBrushSqSize = innerBrushSize * innerBrushSize;
				float crossedThres = (brushSize * 1.2f);
				float crossedThresSq = crossedThres * crossedThres;

				for (int i = currentElement.Count - 1; i >= 0; i--)
				{
					for (int k = currentElement[i].scratchFxList.Count - 1; k >= 0; k--)
					{
						ScratchParticleFx cFx = currentElement[i].scratchFxList[k];

						float cDist = position.DistanceSquaredTo(cFx.Position);
						if (cDist < innerBrushSqSize){
							cFx.Activate();
							currentElement[i].scratchFxList.RemoveAt(k);
						}
						// Only nearby effects, not centers, count as a hit for the sound.
						if (!hitElement && cDist < innerBrushSqSize*3){
							hitElement = true;
						}
					}

					for (int j = currentElement[i].centers.Count-1; j >= 0; j--){
						if (position.DistanceSquaredTo(currentElement[i].centers[j]) < crossedThresSq){
							currentElement[i].centers.RemoveAt(j);
						}
						
						if (currentElement[i].centers.Count <= 0){
							//complete this element
							if (currentElement[i].toReveal != null){
								for (int m = 0; m < currentElement[i].toReveal.Length; m++){
									ShowTileActive(currentElement[i].toReveal[m]);
								}
							}
							for (int k = 0; k < currentElement[i].hiddenElements.Length; k++){
								Sprite2D toReveal = currentElement[i].hiddenElements[k];
								hiddenGroup.RemoveChild(toReveal);
								revealGroup.AddChild(toReveal);
							}

							for (int k = 0; k < currentElement[i].scratchFxList.Count; k++)
							{
								currentElement[i].scratchFxList[k].Activate();
							}
							currentElement[i].revealHighlight.Activate();

							// Last argument is tiles still unfinished besides this one: 1 active
							// plus 2 remaining gives 2.
							scratchGameMode.CompleteTile(currentElement[i].id, currentElement[i].position, (-1 + currentElement.Count + remainingElementPosList.Count));
							currentElement.RemoveAt(i);

							if (currentElement.Count <= 0){
								this.ResetActiveTiles();
							}
						}
					}
				}
			}
			
			// Every stamp is drawn, whether or not it hit anything.
			drawMask.AddBrushSpot(position, brushSize);
		}
		return hitElement;
	}


	private void resetBrush(){
		// Copies the rendered mask into prevDraw so clearing the brush spots keeps existing
		// scratches visible.
		prevDraw.Texture = ImageTexture.CreateFromImage(subViewport.GetTexture().GetImage());
		drawMask.ClearBrushSpots();
	}


	public override void _Process(double delta){
		// The counter stops at 4, so the sound is switched off only once per silence.
		if (framesSinceScratch <= 3 && !gameOver){
			framesSinceScratch++;
			if (framesSinceScratch > 3){
				AudioManager.SetScratch(false);
			}
		}
		// After game over this disables the viewport on every frame.
		if (framesSinceInput <= 3 || gameOver){
			framesSinceInput++;
			if (framesSinceInput > 3 || gameOver){
				subViewport.RenderTargetUpdateMode = SubViewport.UpdateMode.Disabled;
			}
		}
	}

	
	/// <summary>
	/// Sizes the viewport, the first hidden sprite and the background together; the shader gets
	/// half the width, so a width of 300 gives 150.
	/// </summary>
	internal void setSize(Vector2I sizeVec)
	{
		subViewport.Size = sizeVec;
		((Sprite2D)(hiddenGroup.GetChildren())[0]).Scale = sizeVec;

		background.Size = sizeVec;
		((ShaderMaterial)background.Material).SetShaderParameter("containerCenterX", sizeVec.X / 2f);
	}


	/// <summary>
	/// Moves every hidden child except index 0 (the sprite scaled in setSize) to regGroup, working
	/// from the array returned before the moves.
	/// </summary>
	public void GameOver(){
		gameOver = true;
		AudioManager.SetScratch(false);
		Godot.Collections.Array<Node> children = hiddenGroup.GetChildren();
		for (int i = 1; i < children.Count; i++){
			Node allPass = children[i];
			hiddenGroup.RemoveChild(allPass);
			regGroup.AddChild(allPass);
		}
		hiddenGroup.Visible = false;
	}
}
