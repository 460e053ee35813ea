/*
 * A shield attached to a player that aims, fires once and follows. Until it fires, Update aims it
 * along the parent's angle plus specialAttackDirection, mirrored when facing left, and derives a
 * knockback vector. When the parent enters the shield-release or attack state, it either bursts,
 * pushing the parent against the aim, or spends 10 cube energy to launch a MillaCube. It is placed
 * each frame 8 units above the parent at a rotated offset.
 */
using UnityEngine;

public class MillaShield : FPBaseObject {
	
	public static int classID; // Set automatically on stage start
	
	public float yOffset;
	public float zOffset = 0;

    public FPHitBox hbAttack;
    public FPHitBox hbBlock;
	
	public float attackPower;
	public float shotVelocity;
	public bool superShield;
	
	public AudioClip sfxCube;
	public AudioClip sfxBurst;
	public AudioClip sfxBlock;
	
	public float xOffset = 48.0f;
	[HideInInspector] public float relativeX;
	[HideInInspector] public bool animationFinished = false;

	[HideInInspector] public FPPlayer parentObject;
	private Vector3 origin;
	private float originAngle;
	
	private bool isShooting;
	[HideInInspector] public Vector2 attackKnockback;
	[HideInInspector] public float attackEnemyInvTime = 5f;
	[HideInInspector] public Animator animator;

    /// <summary>
    /// In the editor, each visible hitbox is outlined as four lines offset from the transform
    /// position, both boxes in the same dark red.
    /// </summary>
    private void OnDrawGizmosSelected() {
		// Draw hitbox bounds
		Vector3 _start;
		Vector3 _end;
		_start.z = 0;
		_end.z = 0;
		
		// Draw attack bounds
		if(hbAttack.visible) {
			Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
			_start.x = transform.position.x + hbAttack.left;
			_end.x = transform.position.x + hbAttack.right;
			_start.y = transform.position.y + hbAttack.top;
			_end.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(_start, _end);
			
			_start.x = transform.position.x + hbAttack.left;
			_end.x = transform.position.x + hbAttack.right;
			_start.y = transform.position.y + hbAttack.bottom;
			_end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(_start, _end);
			
			_start.x = transform.position.x + hbAttack.left;
			_end.x = transform.position.x + hbAttack.left;
			_start.y = transform.position.y + hbAttack.top;
			_end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(_start, _end);
			
			_start.x = transform.position.x + hbAttack.right;
			_end.x = transform.position.x + hbAttack.right;
			_start.y = transform.position.y + hbAttack.top;
			_end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(_start, _end);
		}
		
		// Draw block bounds
		if(hbBlock.visible) {
			Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
			_start.x = transform.position.x + hbBlock.left;
			_end.x = transform.position.x + hbBlock.right;
			_start.y = transform.position.y + hbBlock.top;
			_end.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(_start, _end);
			
			_start.x = transform.position.x + hbBlock.left;
			_end.x = transform.position.x + hbBlock.right;
			_start.y = transform.position.y + hbBlock.bottom;
			_end.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(_start, _end);
			
			_start.x = transform.position.x + hbBlock.left;
			_end.x = transform.position.x + hbBlock.left;
			_start.y = transform.position.y + hbBlock.top;
			_end.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(_start, _end);
			
			_start.x = transform.position.x + hbBlock.right;
			_end.x = transform.position.x + hbBlock.right;
			_start.y = transform.position.y + hbBlock.top;
			_end.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(_start, _end);
		}
	}
	
	private void Start() {
		animator = GetComponent<Animator>();
		
		animationFinished = false;
		
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 32);
		objectID = classID;
	}
	
	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// parentObject is cleared here, so the caller must assign it after creation; a shield
		// still without one is destroyed by the next Update.
		parentObject = null;
		isShooting = false;
		animationFinished = false;
	}
	
	public void setPos() {
		Vector3 newPos;
		// Unlike the hit effects, the rotated branch is taken whenever useRotation is set, even at
		// angle 0. For example, originAngle 45 turns offsets (48,0) into about (33.9,33.9) before
		// flooring.
		if(parentObject.useRotation) {
			Quaternion rotation = Quaternion.Euler(0f, 0f, originAngle);

			Vector2 offset = new Vector2();
			offset.x = xOffset;
			offset.y = yOffset;
			offset = rotation * offset;
			newPos.x = Mathf.Floor(origin.x + offset.x);
			newPos.y = Mathf.Floor(origin.y + offset.y);
		}else{
			newPos.x = Mathf.Floor(origin.x + xOffset);
			newPos.y = Mathf.Floor(origin.y + yOffset);
		}
		newPos.z = origin.z + zOffset;
        position = newPos;
	}
	
	public void Action_PlaySound(AudioClip sfxClip) {
		if(sfxClip == null) { // Fix for iOS
			return;
		}
		if(this == null) { // Check if object was destroyed (for RELEASE mode)
			return;
		}
		FPAudio.PlaySfx(sfxClip);
	}
	
	private void Update() {
		
		if(parentObject != null) {
			if(!isShooting) {
				// Attacking Shot
				if(parentObject.direction == FPDirection.FACING_RIGHT) {
					// originAngle and angle are refreshed every frame only until the shot fires,
					// so afterwards the shield keeps its firing direction.
					originAngle = parentObject.angle + parentObject.specialAttackDirection;
					angle = parentObject.angle + parentObject.specialAttackDirection;
					scale.y = 1;
				}else{
					// Facing left mirrors the aim, so a direction of 45 gives 135°, and scale.y of
					// -1 flips the sprite vertically to match.
					originAngle = parentObject.angle + (180 - parentObject.specialAttackDirection);
					angle = parentObject.angle + (180 - parentObject.specialAttackDirection);
					scale.y = -1;
				}
				// Knockback has magnitude attackPower+3 along the aim; attackPower 2 at angle 0
				// gives (5, 0).
				attackKnockback.x = Mathf.Cos(Mathf.Deg2Rad * angle) * (attackPower + 3f);
				attackKnockback.y = Mathf.Sin(Mathf.Deg2Rad * angle) * (attackPower + 3f);

				// Building a new FPObjectState and comparing uses delegate equality, which matches
				// when the parent's current state is that same method on that same player.
				if(parentObject.state == new FPObjectState(parentObject.State_Milla_ShieldRelease) || parentObject.state == new FPObjectState(parentObject.State_Milla_Attack)) {
					isShooting = true;
					
					// Super Shield Blast
					if(superShield) {
						
						animator.Play("SuperShieldBurst");
						FPAudio.PlaySfx(sfxBurst);
						// Subtracting pushes the parent opposite the aim. On the ground only
						// groundVel takes the horizontal part, in the air velocity.x does, and
						// velocity.y always takes the vertical part.
						if(parentObject.onGround) {			
							parentObject.groundVel -= attackKnockback.x;
						}else{
							parentObject.velocity.x -= attackKnockback.x;
						}
						parentObject.velocity.y -= attackKnockback.y;

					}else{ // Shoot Cube
						
						// Any positive energy allows a shot, so energy of 5 drops to -5.
						if(parentObject.millaCubeEnergy > 0) { // Shots left
							animator.Play("Shoot");
							parentObject.millaCubeEnergy -= 10f; // Remove a cube
							MillaCube cube = (MillaCube)FPStage.CreateStageObject(MillaCube.classID, position.x, position.y);
							cube.parentObject = parentObject;
							cube.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * shotVelocity;
							cube.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * shotVelocity;
							// The integer Range excludes 3, so the cube starts at 0, 90 or 180
							// degrees.
							cube.angle = Random.Range(0, 3) * 90f;
							FPAudio.PlaySfx(sfxCube);
						}else{ // No shots left
							animator.Play("Shoot");
						}
					}
				}else if(superShield && animator.GetCurrentAnimatorStateInfo(0).IsName("SuperShieldBurst")) {
					if(parentObject.state == new FPObjectState(parentObject.State_Hurt) || parentObject.state == new FPObjectState(parentObject.State_KO)) {
						FPStage.DestroyStageObject(this);	
					}
				}else if(parentObject.state != new FPObjectState(parentObject.State_Milla_Shield)) {
                    FPStage.DestroyStageObject(this);
				}
			}
			
			// Assigning a Vector2 sets origin.z to 0, so the final z equals zOffset.
			origin = new Vector2(parentObject.position.x, parentObject.position.y + 8f);
			setPos();
		}else{
			FPStage.DestroyStageObject(this);
		}
		
		if(animationFinished) {
			// Destruction waits until animationFinished is set and the current state is also at
			// least 95% through.
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f) {
				FPStage.DestroyStageObject(this);
			}
		}
	}
}
