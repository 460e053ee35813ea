/*
 * A region that moves players while they overlap it. Each frame, every player whose touch hitbox
 * overlaps this object's hbTouch is moved directly by pushVelocity times deltaTime. Because this
 * changes position rather than velocity, the player's own speed is left as it is. In the editor, a
 * gizmo draws the touch box so the region can be placed.
 */
using UnityEngine;

public class FPPusher : FPBaseObject
{
	public static int classID = 0;

	[Header("Pusher Settings")]
	public FPHitBox hbTouch;
	/// <summary>
	/// This is in units per time unit; for example, (0, 2) with deltaTime 1 lifts an overlapping
	/// player 2 units each frame.
	/// </summary>
	public Vector2 pushVelocity;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType( gameObject, GetType().Name, 0 );
		objectID = classID;
	}

	void OnDrawGizmos()
	{
		Vector3 lineStart, lineEnd;
		lineStart.z = lineEnd.z = 0;

		// The gizmo is drawn only when the hitbox is marked visible: a translucent grey cube sized
		// from the box's extents, then a white outline of its four edges.
		if(hbTouch.visible)
		{
			Gizmos.color = new Color(0.75f, 0.75f, 0.75f, 0.5f);
			Gizmos.DrawCube(transform.position, new Vector3(hbTouch.right - hbTouch.left, hbTouch.top - hbTouch.bottom, 1.0f));

			Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = lineEnd.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(lineStart, lineEnd);

			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);

			lineStart.x = lineEnd.x = transform.position.x + hbTouch.left;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);

			lineStart.x = lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);
		}
	}

	void Update ()
	{
		FPBaseObject baseObject = null;

		// Every player is tested on its own, so several players can be pushed at once.
		while(FPStage.ForEach(FPPlayer.classID, ref baseObject))
		{
			FPPlayer player = (FPPlayer)baseObject;

			if(FPCollision.CheckAABB(this, hbTouch, baseObject, player.hbTouch))
			{
				player.position.x +=  pushVelocity.x * FPStage.deltaTime;
				player.position.y +=  pushVelocity.y * FPStage.deltaTime;
			}
		}
	}
}
