/*
 * A solid box that players stand on and push sideways, and that falls under its own gravity when
 * it is not grounded. Each frame Update tests every registered player against the box's hitbox and
 * handles the contact side returned by SolidAABB. While grounded, only a player who is pushing
 * sets the box's groundVel for that frame. Process360Movement then moves the box. A slam sound
 * plays on the frame it lands.
 */
using UnityEngine;

public class FPPushBlock : FPBase360
{
	public static int classID = 0;

	FPHitBox hbSolid;

	[Header("Sfx Settings")]
	public AudioClip sfxPush;
	public AudioClip sfxSlam;
	float sfxTimer = 0;

	Collider2D colliderBlock;

	// Use this for initialization
	void Start ()
	{
		// This gives a solid hitbox 74 units wide and 72 tall around the block's origin.
		hbSolid.left = -37;
		hbSolid.top = 36;
		hbSolid.right = 37;
		hbSolid.bottom = -36;
		hbSolid.enabled = true;

		// The block starts grounded, so it stays still until it is pushed.
		onGroundLastFrame = true;
		onGround = true;

		colliderBlock = GetComponent<Collider2D>();

		base.Start();
		// classID is static, so every push block shares the type ID that the last registration
		// returned.
		classID = FPStage.RegisterObjectType( gameObject, GetType().Name, 0 );
		objectID = classID;
	}

	// Update is called once per frame
	void Update ()
	{
		FPBaseObject baseObject = null;
		// groundVel and angle are reset on every frame, so the block moves only on frames in which
		// a player is pushing it.
		groundVel = 0;
		angle = 0;

		if(onGround)
		{
			velocity.x = 0;
			velocity.y = 0;

			while(FPStage.ForEach(FPPlayer.classID, ref baseObject))
			{
				FPPlayer player = (FPPlayer)baseObject;

				switch(FPCollision.SolidAABB(this, hbSolid, baseObject, player.hbTouch))
				{
					case 1:		//Top
						player.onGround = true;
						player.groundAngle = 0;
						player.mustRotate = true;
						// A player landing on the block gets its horizontal air speed carried over
						// as ground speed.
						player.groundVel = player.velocity.x;
						player.velocity.y = 0;

					break;

					case 2:		//Left
						// A grounded player on the left who holds right moves the block 1 to the
						// right and is shifted along by deltaTime so that contact is kept.
						if(player.input.right && player.onGround)
						{
							groundVel = 1;
							player.pushTimer += 2f;

							sfxTimer += FPStage.deltaTime;

							// With deltaTime 1, the push sound first plays after 9 frames (9 > 8,
							// leaving 1), then every 8 frames.
							if(sfxTimer > 8)
							{
								sfxTimer -= 8;
								FPAudio.PlaySfx(sfxPush);
							}

							player.position.x += FPStage.deltaTime;
						}

						player.groundVel = 0;
						player.velocity.x = 0;
						// The player is stopped and given this block's collider as the wall it
						// touches.
						player.colliderWall = colliderBlock;

					break;

					case 3:		//Right

						if(player.input.left && player.onGround)
						{
							groundVel = -1;
							player.pushTimer += 2f;

							sfxTimer += FPStage.deltaTime;

							if(sfxTimer > 8)
							{
								sfxTimer -= 8;
								FPAudio.PlaySfx(sfxPush);
							}

							player.position.x -= FPStage.deltaTime;
						}

						player.groundVel = 0;
						player.velocity.x = 0;
						player.colliderWall = colliderBlock;

					break;

					case 4:		//Bottom
						if(player.velocity.y > 0)
							player.velocity.y = 0;

						player.colliderRoof = colliderBlock;

					break;
				}
			}
		}
		else
		{
			while(FPStage.ForEach(FPPlayer.classID, ref baseObject))
			{
				FPPlayer player = (FPPlayer)baseObject;

				// While the block is in the air, contacts only stop the player; no push moves the
				// block.
				switch(FPCollision.SolidAABB(this, hbSolid, baseObject, player.hbTouch))
				{
					case 1:		//Top
						player.onGround = true;
						player.groundAngle = 0;
						player.mustRotate = true;
						player.velocity.y = 0;

					break;

					case 2:		//Left
					case 3:		//Right
						player.groundVel = 0;
						player.velocity.x = 0;
						break;

					case 4:		//Bottom
						if(player.velocity.y > 0)
							player.velocity.y = 0;

					break;
				}
			}

			// In the air, horizontal speed drops to 1% each frame, gravity adds -0.375 per time
			// unit and the fall is capped at -24.
			velocity.x *= 0.01f;
			velocity.y += -0.375f * FPStage.deltaTime;

			if(velocity.y < -24)
				velocity.y = -24;
		}

        Process360Movement();

		// The slam plays only on the change from not grounded on the last frame to grounded now.
		if(!onGroundLastFrame && onGround)
			FPAudio.PlaySfx(sfxSlam);
	}
}
