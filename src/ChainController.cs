/*
 * Animates a menu where boards drop in from above, bounce to rest and hang from pairs of swaying
 * chains, then rise away on exit. Enter resets all per-board and per-chain state, and frames do
 * nothing until it runs. Each frame first updates the boards' Y values, then rebuilds every chain
 * link from the top down, and then moves each board's X to the end of its second chain. Chain
 * group i belongs to board i / 2, so the group array must hold two groups per board, in board
 * order.
 */
using Godot;

public partial class ChainController : Node {
	[Export] private Node2D menuRootNode;
	[Export] private ChainGroup[] chainGroupArray;
	[Export] private Sprite2D[] boardArray;
	private float sineTimer;
	private Vector2[] boardGoalPosition;
	private Vector2[] clStart;
	/// <summary>
	/// The endpoint past each group's last link at scale 1; the live endpoint is compared with it
	/// to shift the board sideways.
	/// </summary>
	private Vector2[] clArrayOffset;
	private float[] clAmp;
	private float[] clManRotation;
	private float[] boardPosY;
	private float velY = START_VEL;
	private float[] boardTimer;
	/// <summary>
	/// -1 marks a board that has not reached its landing zone. It later holds the Y where landing
	/// or exit started.
	/// </summary>
	private float[] boardStartY;
	[Export] private BaseButton[] boardButtons;
	private const float START_VEL = 225f;
	private const float BOUNCE_DURATION = 5f;
	private const float EXIT_DURATION = 0.5f;
	private int hoveredBoard = -1;
	private bool exit;
	private float exitTimer;
	private bool ready;


	public override void _Ready() {
		boardGoalPosition = new Vector2[boardArray.Length];
		boardPosY = new float[boardArray.Length];
		boardTimer = new float[boardArray.Length];
		boardStartY = new float[boardArray.Length];

		for (int i = 0; i < boardArray.Length; i++) {
			boardGoalPosition[i] = boardArray[i].Position;
			boardPosY[i] = -100;
			boardTimer[i] = 0;
			boardStartY[i] = -1;
			boardArray[i].Hide();
		}

		clArrayOffset = new Vector2[chainGroupArray.Length];
		clStart = new Vector2[chainGroupArray.Length];
		clAmp = new float[chainGroupArray.Length];
		clManRotation = new float[chainGroupArray.Length];

		for (int i = 0; i < chainGroupArray.Length; i++) {
			Sprite2D[] chainLinkArray = chainGroupArray[i].chainLinkArray;

			// Groups below the first board's pair hang from the board above, so their top link is
			// stored relative to that board.
			if ((i / 2) > 0)
				clStart[i] = chainLinkArray[0].Position - boardArray[(i / 2) - 1].Position;

			clAmp[i] = 0;
			clManRotation[i] = 0;

			int chainLength = chainLinkArray.Length - 1;
			clArrayOffset[i] = GetEndpoint(chainLinkArray[chainLength].Position, chainLength + 1, chainLinkArray[chainLength].Rotation, 1);
			chainGroupArray[i].Hide();
		}
	}
	public override void _Process(double delta) {
		if (!ready) return;

		if (exit) {
			exitTimer += (float)delta;
			
			// The boards finish rising after EXIT_DURATION, and the menu is hidden one second
			// later, which also stops further frames.
			if (exitTimer > EXIT_DURATION + 1) {
				ready = false;
				menuRootNode.Hide();
			}
		}

		sineTimer += 3.2f * (float)delta;
		velY += 110 * (float)delta;

		for (int i = 0; i < boardArray.Length; i++) {
			if (exit) {
				boardTimer[i] += (float)delta;
				boardPosY[i] = Utils.easeInQuad(boardStartY[i], -100, boardTimer[i] / EXIT_DURATION);
				continue;
			}
			if (boardTimer[i] > 0) {
				if (i > 0) {
					// Hovering the button for board i tilts its chains one way and the next
					// board's chains the other way, clamped to ±0.9 radians. Board 2 only reacts
					// once lethal mode is unlocked.
					if (boardButtons[i - 1].IsHovered() && (i != 2 || MainMenuManager.LETHAL_MODE_UNLOCKED)) {
						clAmp[2 * i] *= 0.5f;
						clAmp[2 * i + 1] *= 0.5f;
						float manRot = clManRotation[2 * i] - (float)delta * 1.6f;
						manRot = Utils.clamp(manRot, -0.9f, 0.9f);
						clManRotation[2 * i] = manRot;
						clManRotation[2 * i + 1] = manRot;

						if (i < boardArray.Length - 1) {
							float prevManRot = clManRotation[2 * (i + 1)] + (float)delta * 1.6f;
							prevManRot = Utils.clamp(prevManRot, -0.9f, 0.9f);
							clManRotation[2 * (i + 1)] = prevManRot;
							clManRotation[2 * (i + 1) + 1] = prevManRot;
						}
					}
				}

				// After the bounce, the board keeps its last eased Y and its chains stop swaying.
				if (boardTimer[i] > BOUNCE_DURATION) {
					clAmp[2 * i] = 0;
					clAmp[2 * i + 1] = 0;
					continue;
				}

				// Sway amplitude grows during the first 1.25 seconds, and from one second on it
				// also shrinks by 2% per frame.
				if (boardTimer[i] < 1.25f) {
					clAmp[2 * i] += 0.5f * (float)delta;
					clAmp[2 * i + 1] += 0.5f * (float)delta;
				}

				if (boardTimer[i] > 1) {
					clAmp[2 * i] *= 0.98f;
					clAmp[2 * i + 1] *= 0.98f;
				}
			}

			// A falling board within 50 units above its goal starts landing. The first time, its
			// current Y is recorded and the sway restarts from zero.
			if (boardPosY[i] > boardGoalPosition[i].Y - 50) {
				if (boardStartY[i] < 0) {
					if (i == 0)
						sineTimer = -0.2f;
					boardStartY[i] = boardArray[i].Position.Y;
					clAmp[2 * i] = 0;
					clAmp[2 * i + 1] = 0;
				}

				boardTimer[i] += (float)delta;
				// For the first half second, the bounce start still drifts down with the fall
				// speed, fading linearly to zero at 0.5 s.
				boardStartY[i] += Utils.clamp(1 - boardTimer[i] * 2, 0, 1) * velY * (float)delta;
				boardPosY[i] = Utils.easeInBounce(boardStartY[i], boardGoalPosition[i].Y, boardTimer[i] / BOUNCE_DURATION, 2.8f);
				continue;
			}

			boardPosY[i] += velY * (float)delta;

			// While falling, each board stays at least 5 units below the board above it.
			if (i > 0 && boardPosY[i] < boardPosY[i - 1] + 5)
				boardPosY[i] = boardPosY[i - 1] + 5;
		}
			
		for (int i = 0; i < chainGroupArray.Length; i++) {
			clManRotation[i] *= 0.95f;
			
			// The chain starts at 0 for the top board, otherwise at the board above plus 70 or 60.
			// linkScale stretches the links to reach this board: board 0 at Y 140 gives 140 / 70 =
			// 2.
			float topLinkEndY = 0;
			if ((i / 2) > 0)
				topLinkEndY = boardPosY[(i / 2) - 1] + ((i / 2) == 1 ? 70 : 60);
			float linkScale = (boardPosY[i / 2] - topLinkEndY) / ((i / 2) > 0 ? 40 : 70);
			if (linkScale < 0)
				linkScale = 0;

			Sprite2D[] chainLinkArray = chainGroupArray[i].chainLinkArray;
			for (int l = 0; l < chainLinkArray.Length; l++) {
				float prevRotation = l > 0 ? chainLinkArray[l - 1].Rotation : 0;

				if (l > 0) {
					Vector2 prevPos = chainLinkArray[l - 1].Position;
					chainLinkArray[l].Position = GetEndpoint(prevPos, l, prevRotation, linkScale);
				} else if ((i / 2) > 0)
					chainLinkArray[l].Position = clStart[i] + boardArray[(i / 2) - 1].Position;

				float multiplier = i < 2 ? 0.10f : 0.2f;

				float rotateAmount = clAmp[i] * Mathf.Sin(sineTimer + (i / 2) * 0.2f) * multiplier;
				rotateAmount += clManRotation[i]; 	// mouse

				// This leaves the last link with half the previous link's rotation.
				if (l == chainLinkArray.Length - 1)
					rotateAmount = -prevRotation * 0.5f;
				
				chainLinkArray[l].Rotation = prevRotation + rotateAmount;
				// Tilting stretches the links vertically by at most 0.9 * 0.32, about 29%.
				chainLinkArray[l].Scale = new Vector2(1, linkScale * (1 + Mathf.Abs(clManRotation[i] * 0.32f)));
			}
			
			// Only the second group of each pair moves the board. Its X follows how far the chain
			// end has swung from its rest endpoint, and its Y comes from boardPosY.
			if ((i % 2) == 1) {
				int chainLength = chainLinkArray.Length - 1;
				var boardEndpoint = GetEndpoint(chainLinkArray[chainLength].Position, chainLength + 1, chainLinkArray[chainLength].Rotation, linkScale);
				boardArray[i / 2].Position = boardGoalPosition[i / 2] + (boardEndpoint - clArrayOffset[i]);
				boardArray[i / 2].Position = new Vector2(boardArray[i / 2].Position.X, boardPosY[i / 2]);
			}
		}
	}
	private Vector2 GetEndpoint(Vector2 prevPos, int index, float prevRotation, float scale) {
		// Links alternate between 11 and 19 units by index, pointing along +Y turned by
		// prevRotation. For example, rotation 0, scale 2 and index 3 give prevPos + (0, 38).
		float dist = scale * (index % 2 == 0 ? 11 : 19);
		return prevPos + dist * new Vector2(-Mathf.Sin(prevRotation), Mathf.Cos(prevRotation));
	}
	public void Enter() {
		ready = true;

		exit = false;
		menuRootNode.Show();

		for (int i = 0; i < boardArray.Length; i++) {
			boardPosY[i] = -100;
			boardTimer[i] = 0;
			boardStartY[i] = -1;
			boardArray[i].Position = boardGoalPosition[i];
		}

		for (int i = 0; i < chainGroupArray.Length; i++) {
			clAmp[i] = 0;
			clManRotation[i] = 0;
		}

		velY = START_VEL;
		// ready is set first because _Process returns without it. One zero-length frame lays out
		// boards and chains before they are shown.
		_Process(0);

		for (int i = 0; i < boardArray.Length; i++) {
			boardArray[i].Show();
		}
		
		for (int i = 0; i < chainGroupArray.Length; i++) {
			chainGroupArray[i].Show();
		}
	}
	internal void Exit() {
		// A second call would restart the rise from the boards' current positions, so only the
		// first call counts.
		if (exit) return;
		exit = true;
		exitTimer = 0;

		for (int i = 0; i < boardArray.Length; i++) {
			boardTimer[i] = 0;
			// Each board eases from its current Y to -100 over EXIT_DURATION.
			boardStartY[i] = boardArray[i].Position.Y;
		}
	}
}
