/*
 * Moves the player sprite in the end scene from left clicks, which select an enemy, the portal or
 * a ground point. Each frame _Process walks horizontally toward the target, eases the facing flip,
 * and starts an attack or a wait once a selected enemy is in range. When an animation finishes,
 * MyAnimationFinished chains the next attack or wait. Damage lands a fixed delay after an attack
 * starts and spawns digit sprites tagged with the frame last reported through OnUpdate. Reaching
 * the portal frees the node and notifies endManager.
 */
using Godot;
using System;
using System.Collections.Generic;

public partial class PlayerController : AnimatedSprite2D, LoopListener
{
	/// <summary>
	/// Horizontal distance to the selected enemy within which the player stops walking and attacks
	/// or waits.
	/// </summary>
	const float ATTACK_RANGE = 80.0f;
	const float ATTACK_COOLDOWN = 0.75f;
	/// <summary>
	/// Seconds after an attack starts before its damage is applied, counted by attackTimer.
	/// </summary>
	const float ATTACK_IMPACT_DELAY = 0.28f;

	const float moveSpeed = 120.0f;

	const float FLIP_DURATION = 0.12f;

	[Export] public Sprite2D swordIdle;
	[Export] public AnimatedSprite2D swordAnim;
	[Export] public AnimatedSprite2D pointerMove;
	[Export] public AnimatedSprite2D pointerSelect;
	[Export] public SpriteNumberPoolNode spriteNumberPoolNode;
	[Export] public Node2D fontZone;
	[Export] private EndManager endManager;

	public bool hasTargetPosition;
	public Vector2 targetPosition;

	public EndEnemy targetEnemy;

	public float attackCooldown;
	public bool attackPrimed;

	public float flipTime;
	public bool flipped;

	/// <summary>
	/// Horizontal scale read in _Ready; flipping interpolates Scale.X between this value and its
	/// negation.
	/// </summary>
	private float DEFAULT_SCALE;

	public bool isAttacking;
	public bool isWaiting;
	private float attackTimer;

	public bool targetPortal;

	private long lastFrame;

	public override void _Ready()
	{
		UpdateCoordinatorNode.instance.AddListener(this);

		DEFAULT_SCALE = Scale.X;

		AnimationFinished += MyAnimationFinished;

		// Called once directly so the attack and wait flags are reset before any animation has
		// finished.
		MyAnimationFinished();
	}

	public override void _ExitTree()
	{
		UpdateCoordinatorNode.instance.RemoveListener(this);
	}

	public override void _UnhandledInput(InputEvent inputEvent)
	{
		// Click targets are checked in order: the first enemy in the list that accepts the click,
		// then the portal, then the ground.
		if (inputEvent is InputEventMouseButton mouseEvent && mouseEvent.ButtonIndex == MouseButton.Left)
		{
			targetPortal = false;

			List<EndEnemy> enemies = endManager.enemyList;

			for (int i = 0; i < enemies.Count; i++)
			{
				if (enemies[i].CheckClick(mouseEvent.Position))
				{
					targetEnemy = enemies[i];

					pointerSelect.Position = targetEnemy.Position;

					pointerSelect.Visible = true;
					pointerMove.Visible = false;

					return;
				}
			}
			

            if (endManager.CheckPortalClick(mouseEvent.Position))
			{
				targetPortal = true;

				StopTargetEnemy();

				pointerSelect.Position = endManager.GetPortalSelectPosition();
                targetPosition = new Vector2(pointerSelect.Position.X, Position.Y);

                pointerSelect.Visible = true;
				pointerMove.Visible = false;

				return;
			}

			Vector2 mapTap = new Vector2(mouseEvent.Position.X, Position.Y);

			// Ground taps with X below 75 or above 900 are ignored and leave movement unchanged,
			// but targetPortal was already cleared above.
			if (mapTap.X < 75)
			{
				return;
			}

			if (mapTap.X > 900)
			{
				return;
			}

			targetPosition = mapTap;
			hasTargetPosition = true;

			pointerMove.Visible = true;
			// With both scales at 1, this places the move pointer 4 units below the target point.
			pointerMove.Position = targetPosition + new Vector2(0.0f, 25 * DEFAULT_SCALE - 21 * pointerMove.Scale.Y);

			StopTargetEnemy();
		}
	}

	public override void _Process(double delta)
	{
		float fDelta = (float)delta;

		if (targetEnemy != null)
		{
			pointerSelect.Position = targetEnemy.Position;
		}

		// While an attack plays, movement, flipping and the cooldown are frozen, and only the
		// delayed hit is processed.
		if (isAttacking)
		{
			if (attackPrimed && targetEnemy != null)
			{
				attackTimer += fDelta;

				if (attackTimer >= ATTACK_IMPACT_DELAY)
				{
					int fullDamage = Utils.RandomInt(20) + 1;

					List<int> digitList = new List<int>() { };

					// Digits are collected least significant first and then reversed, so 17 gives
					// [7,1] and then [1,7].
					for (int x = fullDamage; x > 0; x = Mathf.FloorToInt(x / 10.0f))
					{
						digitList.Add(x % 10);
					}

					digitList.Reverse();

					spriteNumberPoolNode.CreateInstance(targetEnemy.Position + new Vector2(0, -15), lastFrame, digitList);

					targetEnemy.TakeDamage(fullDamage);

					if (targetEnemy.end)
					{
						StopTargetEnemy();
					}

					// Clearing attackPrimed limits each attack to one hit.
					attackPrimed = false;
				}
			}

			return;
		}

		if (flipped)
		{
			// flipTime moves from 0 to 1 over FLIP_DURATION, so 0.06 seconds adds 0.5.
			flipTime += fDelta / FLIP_DURATION;
		}
		else
		{
			flipTime -= fDelta / FLIP_DURATION;
		}

		flipTime = Utils.clamp(flipTime, 0.0f, 1.0f);

		Scale = new Vector2(Utils.smoothstep(DEFAULT_SCALE, -DEFAULT_SCALE, flipTime), DEFAULT_SCALE);


        if (attackCooldown > 0)
		{
			attackCooldown -= (float)delta;
		}

		// Only turns to face the enemy; StopTargetEnemy clears isWaiting whenever it clears
		// targetEnemy.
		if (isWaiting)
		{
			float xx = targetEnemy.Position.X - Position.X;

			flipped = xx < 0.0f;

			return;
		}

		if (targetEnemy != null)
		{
			float x = targetEnemy.Position.X - Position.X;

			if (Mathf.Abs(x) > ATTACK_RANGE)
			{
				// The walk target is reset to the enemy's X each frame, so the player follows a
				// moving enemy.
				hasTargetPosition = true;
                targetPosition = new Vector2(targetEnemy.Position.X, Position.Y);
			}
			else
			{
				hasTargetPosition = false;

				if (attackCooldown <= 0.0f)
				{
					DoAttack();
				}
				else
				{
					flipped = x < 0.0f;

					DoWait();
				}
			}
		}

		if (targetPortal)
		{
			hasTargetPosition = true;

			if (Mathf.Abs(targetPosition.X - Position.X) < 25.0f)
			{
				Visible = false;
				pointerSelect.Visible = false;
				pointerMove.Visible = false;

				// QueueFree defers deletion, so the rest of this method still runs this frame.
				QueueFree();

				endManager.PortalActivated();
			}
        }

        if (hasTargetPosition)
		{
			float diff = targetPosition.X - Position.X;
			flipped = diff < 0.0f;

			float dx = moveSpeed * fDelta;

			// Snaps to the target when the remaining distance is less than one frame's step; at 60
			// frames per second that step is 2 units.
			if (Mathf.Abs(diff) < dx)
			{
				Position = targetPosition;
				hasTargetPosition = false;

				pointerMove.Visible = false;
			}
			else
			{
				Position += new Vector2(Mathf.Sign(diff) * dx, 0);
			}

			Play("run", 1, false);

			NoAttack();
		}
		else if (targetEnemy == null)
		{
			Play("default", 1, false);

			NoAttack();
		}
	}

	/// <summary>
	/// If the selected enemy is still in range, the next attack or wait starts at once; if it is
	/// out of range, _Process resumes walking.
	/// </summary>
	public void MyAnimationFinished()
	{
		isAttacking = false;
		isWaiting = false;



		if (targetEnemy != null)
		{
			float x = targetEnemy.Position.X - Position.X;

			if (Mathf.Abs(x) > ATTACK_RANGE)
			{
				return;
			}
			else
			{
				if (attackCooldown <= 0.0f)
				{
					DoAttack();
				}
				else
				{
					DoWait();
				}
			}
		}
	}

	private void DoAttack()
	{
		Play("attack", 1, false);
		swordAnim.Play("attack", 1, false);

		// The cooldown only counts down in frames where no attack is playing, because _Process
		// returns early while isAttacking is set.
		attackCooldown = ATTACK_COOLDOWN;

		isAttacking = true;
		attackTimer = 0.0f;
		attackPrimed = true;

		swordAnim.Visible = true;
		swordIdle.Visible = false;
	}

	private void DoWait()
	{
		Play("attackWait", 1, false);
		swordAnim.Play("attackWait", 1, false);

		isWaiting = true;

		swordAnim.Visible = true;
		swordIdle.Visible = false;
	}

	private void NoAttack()
	{
		swordAnim.Visible = false;
		swordIdle.Visible = true;
	}

	/// <summary>
	/// isAttacking and hasTargetPosition are left as they are.
	/// </summary>
	private void StopTargetEnemy()
	{
		pointerSelect.Visible = false;
		targetEnemy = null;
		isWaiting = false;
	}

	/// <summary>
	/// Only the frame number is kept, as the tag for spawned damage numbers; input is ignored.
	/// </summary>
	public void OnUpdate(long frame, float[] input)
	{
		lastFrame = frame;
	}

	public void OnDraw(long frame, float part)
	{
		
	}
}
