using UnityEngine;

/// <summary>
/// Base of every stage object. position, angle and scale are the object's logical state: Start reads the
/// position from the transform, LateUpdate writes the state back to the transform (the scale only when
/// useScaling is set; otherwise the object sizes its transform itself). The stage calls
/// ObjectCreated whenever it hands out the object through FPStage.CreateStageObject.
/// </summary>
public class FPBaseObject : MonoBehaviour {

	[Header("Object Settings")]
	public Vector2 position;
	public Vector2 velocity;
	public Vector3 scale = new Vector3(1, 1, 1);
	public float angle;
	public FPDirection direction;
	public bool useRotation;
	public bool useScaling;
	public int collisionLayer;

	[Header("Object Activation Settings")]
	public FPActivationMode activationMode;
	public Vector2 activationRange = new Vector2(160, 320);

	[HideInInspector]
	public int objectID;

	protected void Start () {
		position = transform.position;
	}

	protected void LateUpdate () {
		transform.position = new Vector3(position.x, position.y, transform.position.z);
		if (useRotation) {
			transform.rotation = Quaternion.Euler(0, 0, angle);
		}
		if (useScaling) {
			transform.localScale = scale;
		}
	}

	public virtual void ObjectCreated () {
	}
}
