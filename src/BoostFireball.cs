/*
 * Drives a fireball that rides beside a parent player and bobs on a sine wave while that player
 * stays in State_Lilac_DragonBoostPt2. Once detached, it flies on with the last velocity it
 * copied, and it bursts on terrain, after 60 time units, or when enemyCollision is set. Update
 * advances the wave and decides detachment and destruction. LateUpdate then places the sprite.
 * While attached it uses the parent plus offsets and records orphanedPosition as a wave-free
 * anchor. Once detached it places the sprite from orphanedPosition, which Update moves.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class BoostFireball : FPBaseObject
{
	public static int classID;

	[Header("Child Sprite Settings")]
	public FPBaseObject parentObject;

	public float xOffset;

	public float yOffset;

	public float zOffset;

	[Header("Projectile Settings")]
	public FPHitBox hbTouch;

	public float attackPower;

	[HideInInspector]
	public float waveOffset;

	[HideInInspector]
	public bool collision;

	[HideInInspector]
	public bool enemyCollision;

	[HideInInspector]
	public bool animationFinished;

	[HideInInspector]
	public Vector2 orphanedPosition;

	private float decay;

	[Header("Sfx Settings")]
	public AudioClip sfxExplode;

	[HideInInspector]
	public float attackEnemyInvTime;

	[HideInInspector]
	public Vector2 attackKnockback;

	public float waveHeight = 50f;

	private void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, 64);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		enemyCollision = false;
		decay = 0f;
	}

	private void Update()
	{
		// The phase falls 10 degrees per time unit and one addition of 360 wraps it, e.g. 3 minus
		// 10 gives -7, which becomes 353.
		waveOffset -= FPStage.deltaTime * 10f;
		if (waveOffset < 0f)
		{
			waveOffset += 360f;
		}
		// With the default waveHeight of 50 the offset swings between -50 and +50, reaching +50
		// when the phase is 90.
		yOffset = Mathf.Sin(Mathf.Deg2Rad * waveOffset) * waveHeight;
		if (parentObject != null)
		{
			// parentObject must be an FPPlayer here, or the cast throws.
			FPPlayer parentPlayer = (FPPlayer)parentObject;
			if (parentPlayer.state != parentPlayer.State_Lilac_DragonBoostPt2)
			{
				// This frame's LateUpdate already takes the detached branch, using the anchor
				// recorded on the previous frame.
				parentObject = null;
			}
		}
		else
		{
			orphanedPosition.x += velocity.x * FPStage.deltaTime;
			orphanedPosition.y += velocity.y * FPStage.deltaTime;
			decay += FPStage.deltaTime;
			// Velocity is only copied while the parent moves, so zero means it never moved, and
			// the fireball is removed without a burst.
			if (velocity.x == 0f && velocity.y == 0f)
			{
				FPStage.DestroyStageObject(this);
				return;
			}
			// decay counts time since detachment, so a detached fireball lasts at most 60 units
			// unless terrain within radius 12 ends it first.
			if (FPCollision.CheckTerrainCircle(this, 12f) || decay > 60f)
			{
				FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
				return;
			}
		}
		if (enemyCollision)
		{
			FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
		}
	}

	private void LateUpdate()
	{
		Vector3 position;
		// The x scale is forced to ±1 from direction, so any inspector scale.x is ignored.
		if (direction == FPDirection.FACING_LEFT)
		{
			base.transform.localScale = new Vector3(-1f, scale.y, scale.z);
		}
		else
		{
			base.transform.localScale = new Vector3(1f, scale.y, scale.z);
		}
		if (parentObject != null)
		{
			// The full offset, wave included, is rotated by the parent angle. A second rotation
			// with y zeroed gives an anchor free of bobbing. Example: angle 90, xOffset 20,
			// yOffset 0 rotates to (0, 20).
			if (parentObject.useRotation && parentObject.angle != 0f)
			{
				Quaternion rotation = Quaternion.Euler(0f, 0f, parentObject.angle);
				Vector2 offset = default(Vector2);
				offset.x = xOffset;
				offset.y = yOffset;
				offset = rotation * offset;
				position.x = Mathf.Floor(parentObject.position.x + offset.x);
				position.y = Mathf.Floor(parentObject.position.y + offset.y);
				offset.x = xOffset;
				offset.y = 0f;
				offset = rotation * offset;
				orphanedPosition.x = Mathf.Floor(parentObject.position.x + offset.x);
				orphanedPosition.y = Mathf.Floor(parentObject.position.y + offset.y);
			}
			else
			{
				position.x = Mathf.Floor(parentObject.position.x + xOffset);
				position.y = Mathf.Floor(parentObject.position.y + yOffset);
				orphanedPosition.x = Mathf.Floor(parentObject.position.x + xOffset);
				orphanedPosition.y = Mathf.Floor(parentObject.position.y);
			}
			position.z = parentObject.transform.position.z + zOffset;
			base.transform.position = position;
			base.position.x = position.x;
			base.position.y = position.y;
			base.gameObject.layer = parentObject.gameObject.layer;
			angle = parentObject.angle;
			base.transform.rotation = Quaternion.Euler(0f, 0f, angle);
			// The last nonzero parent velocity is kept so the fireball has something to fly with
			// after detaching.
			if (parentObject.velocity.x != 0f || parentObject.velocity.y != 0f)
			{
				velocity.x = parentObject.velocity.x;
				velocity.y = parentObject.velocity.y;
			}
			attackKnockback = new Vector2(parentObject.velocity.x * 0.5f, parentObject.velocity.y * 0.5f);
			if (parentObject.direction != direction)
			{
				direction = parentObject.direction;
				// Negating xOffset when the parent turns keeps the fireball on the same side
				// relative to facing.
				xOffset = 0f - xOffset;
			}
		}
		else
		{
			// angle keeps the parent's last angle, so the offset and wave are still rotated around
			// the moving anchor.
			if (angle != 0f)
			{
				Quaternion rotation = Quaternion.Euler(0f, 0f, angle);
				Vector2 offset = default(Vector2);
				offset.x = xOffset;
				offset.y = yOffset;
				offset = rotation * offset;
				position.x = Mathf.Floor(orphanedPosition.x + offset.x);
				position.y = Mathf.Floor(orphanedPosition.y + offset.y);
			}
			else
			{
				position.x = Mathf.Floor(orphanedPosition.x + xOffset);
				position.y = Mathf.Floor(orphanedPosition.y + yOffset);
			}
			position.z = base.transform.position.z;
			base.transform.position = position;
			base.position.x = position.x;
			base.position.y = position.y;
		}
	}
}
