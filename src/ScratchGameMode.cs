/*
 * Builds one scratch ticket and runs its lifecycle. _Ready calls setup, which reads the grid size
 * from player attributes and sizes the UI. For every cell, setup creates a cover sprite, a hidden
 * backing, prize sprites, a highlight and a grid of particle fragments, then registers them with
 * scratchController as ElementData. _Process waits a few frames before showing prizes, and fades
 * and frees the node once MarkDone is called. CompleteTile handles each finished tile: it pays
 * gold-backing bonuses and, when the ticket ends, settles winnings, best-win records, sound and
 * currency.
 */
using Godot;
using System;
using System.Collections.Generic;
using BigInteger = System.Numerics.BigInteger;

public partial class ScratchGameMode : Node2D
{
	/// <summary>
	/// Indexes SIZE_X_ATTRIBUTES and SIZE_Y_ATTRIBUTES, so it must be 0 to 4; the value 1 also
	/// turns on neighbour-activation mode in setup.
	/// </summary>
	[Export] private int ticketType;
	[Export] private Texture2D backgroundNinePatch;
	[Export] private Texture2D backgroundDetailTex;
	/// <summary>
	/// Entry 0 sets the element size used for centring and halfSize; with more than one texture,
	/// row y uses entry y, so there must be at least sizeY entries.
	/// </summary>
	[Export] private Texture2D[] regElement;
	/// <summary>
	/// Three variants per row: with uniqueRowShapes row r uses indices 3r to 3r+2, otherwise only 0
	/// to 2 are picked.
	/// </summary>
	[Export] private Texture2D[] scratchedElement;
	[Export] private Texture2D[] scratchedElementGold;
	[Export] private Texture2D[] prizes;
	[Export] private ScratchController scratchController;
	[Export] private Control mainUi;
	[Export] private int TILE_SIZE;
	[Export] private int MARGIN_TOP;
	[Export] private int MARGIN_SIDE;
	[Export] private int MARGIN_BOTTOM;
	[Export] private bool useCheckerboardOffset;
	[Export] private bool multiTile;
	[Export] private bool activateAll;
	[Export] private bool uniqueRowShapes;
	[Export] private GameTicketInterface gameTicket;
	[Export] private Texture2D[] revealHighlightTex;
	/// <summary>
	/// Each tile is cut into X by Y fragments of particleSize pixels; the defaults cover a 70 by 70
	/// pixel patch of the tile texture.
	/// </summary>
	[Export] private Vector2I particleSideCount = new Vector2I(10, 10);
	[Export] private Vector2I particleSize = new Vector2I(7, 7);
	public ScratchWorld scratchWorld;

	private bool isDone;
	private bool bigWinner;
	private float doneTimer;
	private const float DONE_DELAY = 1f;
	private const float DONE_DURATION = 2.2f;

	private int introTimer = 3; // count 3 frames before showing elements on intro
	private bool addedPrizes;

	private int sizeX;
	private int sizeY;
	/// <summary>
	/// One entry per tile in creation order, so the pIndex passed back as elementIndex looks up its
	/// flag.
	/// </summary>
	private List<bool> goldBackingList = new List<bool>();
	private AttributeIndex[] SIZE_X_ATTRIBUTES = new AttributeIndex[] { AttributeIndex.SCRATCH_A_SIZE_X, AttributeIndex.SCRATCH_B_SIZE_X, AttributeIndex.SCRATCH_C_SIZE_X, AttributeIndex.SCRATCH_D_SIZE_X, AttributeIndex.SCRATCH_E_SIZE_X };
	private AttributeIndex[] SIZE_Y_ATTRIBUTES = new AttributeIndex[] { AttributeIndex.SCRATCH_A_SIZE_Y, AttributeIndex.SCRATCH_B_SIZE_Y, AttributeIndex.SCRATCH_C_SIZE_Y, AttributeIndex.SCRATCH_A_SIZE_Y, AttributeIndex.SCRATCH_E_SIZE_Y };
	
	private const int PARTICLE_FX_INSET = 0;
	private List<Sprite2D> prizeElements = new List<Sprite2D>();

	public void ReActivate()
	{
		scratchController.activeElementsMask.QueueRedraw();
		gameTicket.ReActivate();
	}

	public override void _Ready()
	{
		ZIndex = 1;
		setup();
	}

	public override void _Process(double delta)
	{
		if( isDone ) {
			// Big winners wait two extra seconds, and the fade is circular ease-in: with delay 1,
			// at doneTimer 2.1 tt is 0.5, f is about 0.134 and alpha about 0.866; the node is
			// freed after 3.2 s, or 5.2 s for big winners.
			float delay = bigWinner ? DONE_DELAY + 2f : DONE_DELAY;
			doneTimer += (float)delta;
			float tt = Utils.clamp( (doneTimer - delay) / DONE_DURATION, 0f, 1f );
			float f = (1f - Mathf.Sqrt( 1f - tt * tt ));
			Modulate = new Color(1f, 1f, 1f, 1f - f);
			if( doneTimer > DONE_DURATION + delay ) {
				QueueFree();
			}
		} else {
			if( !addedPrizes ) {
				if( introTimer <= 0 ) {
					AddPrizes();
					addedPrizes = true;
					Visible = true;
				} else {
					introTimer--;
				}
			}
		}
	}

	public void setSize(Vector2I sizeVec)
	{
		mainUi.Size = sizeVec;
		scratchController.setSize( sizeVec );
		gameTicket.setSize(sizeVec);
		// Centres the ticket on (480, 256): a 200 by 150 ticket lands at (380, 181).
		Position = new Vector2I( 480, 256 ) - sizeVec / 2;
	}

	public void setup()
	{
		Vector2[] offsetDirs = { new Vector2( 0f, 0f ),
									new Vector2( -.45f, -.45f ), new Vector2( -.45f, .45f ), new Vector2( .45f, -.45f ), new Vector2( .45f, .45f ) };
		// Centres the element inside its tile, e.g. a 64 px tile with a 48 px element gives an
		// offset of 8.
		int offsetX = (TILE_SIZE - regElement[0].GetWidth()) / 2;
		int offsetY = (TILE_SIZE - regElement[0].GetHeight()) / 2;
		// Checkerboard rows overlap vertically by half a tile.
		int yInterval = useCheckerboardOffset ? TILE_SIZE / 2 : TILE_SIZE;

		scratchController.activeElementsMask.setupTextures(regElement);

		//bg
		scratchController.background.Material = (Material)scratchController.background.Material.Duplicate();
		scratchController.background.Texture = backgroundNinePatch;
		// The material was duplicated just above, so the tex parameter set next belongs to this
		// ticket's background copy only.
		ShaderMaterial mat = scratchController.background.Material as ShaderMaterial;
		mat.SetShaderParameter("tex", backgroundDetailTex);

		Vector2 halfSize = new Vector2(regElement[0].GetWidth() / 2, regElement[0].GetHeight() / 2);
		// init layout
		sizeX = (int)PlayerDataManager.GetAttribute(SIZE_X_ATTRIBUTES[ticketType]);
		sizeY = multiTile ? 1 : (int)PlayerDataManager.GetAttribute(SIZE_Y_ATTRIBUTES[ticketType]);
		// E.g. TILE_SIZE 64, three rows and checkerboard spacing 32 give 64 + 2*32 = 128.
		int totalHeight = TILE_SIZE + (sizeY - 1) * yInterval;
		// A multiTile ticket is one row whose height is the element texture's own height, with no
		// vertical centring.
		if( multiTile ) {
			sizeY = 1;
			yInterval = regElement[0].GetHeight();
			totalHeight = yInterval;
			offsetY = 0;
		}
		setSize( new Vector2I( 2 * MARGIN_SIDE + TILE_SIZE * sizeX, MARGIN_TOP + MARGIN_BOTTOM + totalHeight ) );
		gameTicket.Init();

		int index = 0;

		// Type 1 tickets start with every tile greyed and inactive.
		bool activateTiles = ticketType == 1;
		bool useGoldBackings = PlayerDataManager.GetUpgradeLevel(UpgradeIndex.ScratchSecretFrogShop) > 0;
		for( int y=0; y<sizeY; y++ ) {
			int offsetX2 = 0;
			int maxX = 0;
			// Even rows shift right by half a tile and hold one tile fewer, so sizeX 5 gives rows
			// of 4, 5, 4.
			if( useCheckerboardOffset && y % 2 == 0 ) {
				offsetX2 = TILE_SIZE / 2;
				maxX = -1;
			}
			for( int x=0; x<sizeX + maxX; x++ ) {
				int pIndex = index++;
				int texCoordIndex = regElement.Length > 1 ? y : 0;

				// When the upgrade is owned, each tile has a 5% chance of a gold backing.
				bool makeGold = useGoldBackings && GD.Randf() < .05f;
				goldBackingList.Add( makeGold );

				Sprite2D regSprite = new Sprite2D();
				Sprite2D hiddenSprite = new Sprite2D();
				ScratchRevealHighlight revealHighlight = new ScratchRevealHighlight();
				regSprite.Texture = regElement[texCoordIndex];
				hiddenSprite.Texture = (makeGold ? scratchedElementGold : scratchedElement)[(uniqueRowShapes ? 3 * texCoordIndex : 0) + Utils.RandomInt(3)];
				revealHighlight.Texture = revealHighlightTex[uniqueRowShapes ? y : 0];

				regSprite.Centered = false;
				hiddenSprite.Centered = false;
				revealHighlight.Centered = false;
				revealHighlight.Visible = false;

				scratchController.regGroup.AddChild( regSprite );
				scratchController.hiddenGroup.AddChild( hiddenSprite );
				scratchController.hiddenGroup.AddChild( revealHighlight );
				
				Vector2 position = new Vector2( offsetX2 + offsetX + MARGIN_SIDE + x * TILE_SIZE, offsetY + MARGIN_TOP + y * yInterval );
				regSprite.Position = position;
				hiddenSprite.Position = position;
				revealHighlight.Position = position;
				
				List<ScratchParticleFx> particleFxList = new List<ScratchParticleFx>();
				// Particle FX:
				for( int j=0; j<particleSideCount.Y; j++ ) {
					for( int i=0; i<particleSideCount.X; i++ ) {
						ScratchParticleFx particleScratchFx = new ScratchParticleFx();
						scratchController.regGroup.AddChild( particleScratchFx, false );
						particleScratchFx.Texture = regSprite.Texture;
						// Each fragment is placed at its cell centre and shows the matching
						// texture patch, e.g. i=2, j=0 with 7 px cells sits at position + (17.5,
						// 3.5) showing region (14, 0).
						particleScratchFx.Position = position + particleSize * new Vector2( i + .5f, j + .5f );
						particleScratchFx.RegionEnabled = true;
						particleScratchFx.RegionRect = new Rect2( particleSize.X * i, particleSize.Y * j, particleSize - new Vector2( 0, 0 ) );
						// Only tiles that start neither neighbour-activated nor all-activated get
						// the highlight tint.
						if( !activateTiles && !activateAll ) {
							particleScratchFx.SelfModulate = Utils.SCRATCH_HIGHLIGHT_COLOR;
						}
						particleFxList.Add( particleScratchFx );
					}
				}
				
				Texture2D[] prizeTextures = gameTicket.CreatePrize( x, y, pIndex );
				// Layout: index 0 is the hidden backing, then one sprite per prize texture, and
				// the last is the reveal highlight.
				Sprite2D[] spriteList = new Sprite2D[2 + prizeTextures.Length];
				spriteList[0] = hiddenSprite;
				for( int i=0; i<prizeTextures.Length; i++ ) {
					Sprite2D prizeSprite = new Sprite2D();
					prizeSprite.Texture = prizeTextures[i];
					if( gameTicket is GameTicketA ticketA ) {
						prizeSprite.SelfModulate = ticketA.GetTextureRecolor( pIndex );
					}
					prizeSprite.Centered = false;
					prizeSprite.Visible = false;
					prizeElements.Add( prizeSprite );
					scratchController.hiddenGroup.AddChild( prizeSprite );
					// On multiTile tickets, prizes stack 56 px apart starting 9 px down and 3 px
					// in.
					prizeSprite.Position = multiTile ? position + new Vector2( 3, 9 + i * 56 ) : position;
					spriteList[1 + i] = prizeSprite;
				}
				spriteList[spriteList.Length-1] = revealHighlight;

				List<Vector2> explosionPosList = new List<Vector2>();

				// Five burst points: multiTile uses the centre of each 56 px slot, otherwise the
				// tile centre plus four points 0.45 of a half-size toward the corners.
				if( multiTile ) {
					for( int i=0; i<5; i++ ) {
						explosionPosList.Add( position + new Vector2( halfSize.X, 9 + i * 56 + 28 ) );
					}
				} else {
					for( int i=0; i<5; i++ ) {
						explosionPosList.Add( position + halfSize + halfSize * offsetDirs[i] );
					}
				}
				
				if( activateTiles ) {
					List<int> neighborList = new List<int>();
					// Up to four orthogonal neighbours as row-major indices x + y*sizeX; edge
					// tiles get fewer.
					if( x > 0 ) {
						neighborList.Add( x-1 + y * sizeX );
					}
					if( x < sizeX-1 ) {
						neighborList.Add( x+1 + y * sizeX );
					}
					if( y > 0 ) {
						neighborList.Add( x + (y-1) * sizeX );
					}
					if( y < sizeY-1 ) {
						neighborList.Add( x + (y+1) * sizeX );
					}

					regSprite.SelfModulate = Utils.INACTIVE_GREY_COLOR;

					scratchController.notVisibleElementPosList.Add( new ScratchController.ElementData( position, explosionPosList, pIndex, texCoordIndex, 15, neighborList.ToArray(), regSprite, spriteList, null, revealHighlight, particleFxList ) );
				} else {
					scratchController.remainingElementPosList.Add( new ScratchController.ElementData( position, explosionPosList, pIndex, texCoordIndex, 22, null, null, spriteList, activateAll ? null : regSprite, revealHighlight, particleFxList ) );
				}
			}
		}

		if( activateTiles ) {
			// Activation starts at the middle of the first row: sizeX 5 gives 2, sizeX 4 gives 1.
			scratchController.ShowTileActive( ( sizeX - 1 ) / 2 );
		}
		if( multiTile || activateAll ) {
			scratchController.ActivateAll();
		}
	}

	public void AddPrizes()
	{
		for( int i=0; i<prizeElements.Count; i++ ) {
			prizeElements[i].Visible = true;
		}
	}

	public void CompleteTile(int elementIndex, Vector2 position, int remainingCount)
	{
		// The popup sits above the tile, half an element width across and a quarter width up.
		if( goldBackingList[elementIndex] ) {
			BigInteger secretVal = ScratchCalc.GetSecretVal();
			PlayerDataManager.AddSecretCurrency( 1, secretVal );
			scratchWorld.PopupSecretNumbers( Position + position + new Vector2( regElement[0].GetSize().X/2, -regElement[0].GetSize().X/4 ), secretVal );
		}
		
		// RevealTile is evaluated first, so it runs even when remainingCount is 0; the ticket ends
		// when it returns false or no tiles remain.
		if( !gameTicket.RevealTile( elementIndex, position ) || remainingCount <= 0 ) {
			scratchController.GameOver();

			ZIndex = 0;
			// Moving to index -1 places the node last among its siblings, after the ZIndex drop to
			// 0.
			GetParent().MoveChild( this, -1 );

			// get winnings
			BigInteger bestWin = PlayerDataManager.GetBestTicketWin( gameTicket.GetTicketIndex() );
			BigInteger winValue = gameTicket.GetWinnings();

			bool updateBest = PlayerDataManager.MaybeUpdateBestTicketWin( gameTicket.GetTicketIndex(), winValue );
			// A big win needs an existing positive record, a new record and a win of at least 100.
			if( bestWin > 0 & updateBest & winValue >= 100 ) {
				scratchWorld.ShowBigWin();
				bigWinner = true;
			}

			int winQuality;
			if( bigWinner ) {
				winQuality = 3;
			} else if( winValue < 100 ) {
				winQuality = 0;
			} else {
				// Max guards against division by zero; e.g. 900 against a best of 1000 is 0.9,
				// giving quality 2, while 600 gives 1.
				double ratio = (double)(double)winValue / Math.Max( 1, (double)(double)bestWin );
				if( ratio > 0.85 ) {
					winQuality = 2;
				} else if( ratio > 0.5 ) {
					winQuality = 1;
				} else {
					winQuality = 0;
				}
			}

			// 10^4 is 10000.
			if( winValue >= BigInteger.Pow( 10, 4 ) ) {
				AchievementManager.UnlockAchievement(Achievement.TEN_THOUSAND_TICKET);
			}

			AudioManager.PlayAudioWithInfo( Sfx.SCRATCH_FINISH, winQuality, 1f, 1f );

			scratchWorld.AddCurrency( winValue );
			scratchWorld.CompleteTicket( gameTicket.GetTicketIndex() );
		}
	}

	public void MarkDone()
	{
		// From the next frame _Process runs the fade-out and then frees the node.
		isDone = true;
	}
}
