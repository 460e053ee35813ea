/*
 * Keeps a sprite attached to a parent object each LateUpdate. Once the parent is gone and
 * detachFromParent is set, it lets the sprite fall and removes it below the view.
 */
using UnityEngine;

public class FPChildSprite : MonoBehaviour
{
	[Header("Child Sprite Settings")]
	public FPBaseObject parentObject;
	public float xOffset;
	public float yOffset;
	public float zOffset;
	public float angle;
	[HideInInspector]
	public SpriteRenderer childSprite;
	[HideInInspector]
	public bool detachFromParent;
	[HideInInspector]
	public Vector2 velocity;

	void Start()
	{
		childSprite = GetComponent<SpriteRenderer>();
    
	}
    
    protected void LateUpdate()
    {
        if (parentObject != null)
        {
			Vector3 newPos;

			// With rotation, the offset turns with the parent: an offset of (10, 0) at angle 90
			// lands at (0, 10) from the parent. Positions are floored to whole units.
			if (parentObject.useRotation && parentObject.angle != 0)
			{
				Quaternion offsetRot = Quaternion.Euler(0, 0, parentObject.angle);
				Vector2 rotatedOffset = new Vector2
				{
					x = xOffset,
					y = yOffset,
				};
				rotatedOffset = offsetRot * rotatedOffset;

				newPos.x = Mathf.Floor(parentObject.position.x + rotatedOffset.x);
				newPos.y = Mathf.Floor(parentObject.position.y + rotatedOffset.y);
			}
			else
			{
				newPos.x = Mathf.Floor(parentObject.position.x + xOffset);
				newPos.y = Mathf.Floor(parentObject.position.y + yOffset);
			}
			newPos.z = parentObject.transform.position.z + zOffset;

			transform.position = newPos;
			gameObject.layer = parentObject.gameObject.layer;

			if (parentObject.useRotation)
				transform.rotation = Quaternion.Euler(0, 0, parentObject.angle + angle);

			if (parentObject.useScaling)
				transform.localScale = parentObject.scale;
		}
        else if (detachFromParent && FPStage.state == FPStageState.STATE_RUNNING)
        {
			// Moves only while the stage is running. Gravity adds 0.375 per deltaTime unit until
			// the fall speed passes 20.
			transform.position = new Vector3(transform.position.x + velocity.x * FPStage.deltaTime, transform.position.y + velocity.y * FPStage.deltaTime, transform.position.z);

			if (velocity.y > -20f)
				velocity.y -= 0.375f * FPStage.deltaTime;

			// Destroyed once 200 units below the camera's bottom edge, which FPCamera.stageCamera
			// updates each frame.
			if (transform.position.y < FPCamera.stageCamera.bottom - 200)
				Object.Destroy(gameObject);
        }
	}
}
