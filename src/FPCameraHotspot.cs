/*
 * While the camera's target player is inside a rectangle, pulls chosen camera boundaries onto its
 * edges and switches off the camera's player clamping. LateUpdate acts only on entering and
 * leaving. On entry it saves the four enforce flags and sets the selected target boundaries. On
 * exit it calls SetBoundaries to send the targets back to the stage extents and restores the saved
 * flags. It reads FPCamera.stageCamera every frame, so that camera must have started first.
 */
using UnityEngine;

public class FPCameraHotspot : MonoBehaviour
{
	[Header("Hotspot Settings")]
	public Vector2 range;
	[Header("Borders")]
	public bool left;
	public bool right;
	public bool top;
	public bool bottom;
	[HideInInspector]
	public float edgeLeft;
	[HideInInspector]
	public float edgeRight;
	[HideInInspector]
	public float edgeTop;
	[HideInInspector]
	public float edgeBottom;

	/// <summary>
	/// Tracks whether the player is inside, so the entry and exit work runs once per crossing.
	/// </summary>
	bool playerInRange = false;
	bool enforceBoundaryL;
	bool enforceBoundaryR;
	bool enforceBoundaryT;
	bool enforceBoundaryB;

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 0f, 0f, 0.5F);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
		Gizmos.color = new Color(1f, 1f, 0f, 0.5F);
		Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2, range.y * 2, 1));
	}

	void Start()
    {
        // The edges are fixed here, so moving the object later does not move the area.
        edgeLeft = transform.position.x - range.x;
		edgeRight = transform.position.x + range.x;
		edgeBottom = transform.position.y - range.y;
		edgeTop = transform.position.y + range.y;
	}

    void LateUpdate()
    {
		// The edges are exclusive, so a player exactly on an edge counts as outside.
		if (FPCamera.stageCamera.targetPlayer != null && FPCamera.stageCamera.targetPlayer.position.x > edgeLeft && FPCamera.stageCamera.targetPlayer.position.x < edgeRight && FPCamera.stageCamera.targetPlayer.position.y > edgeBottom && FPCamera.stageCamera.targetPlayer.position.y < edgeTop)
		{
			if (!playerInRange)
			{
				playerInRange = true;

				enforceBoundaryL = FPCamera.stageCamera.enforceBoundaryL;
				enforceBoundaryR = FPCamera.stageCamera.enforceBoundaryR;
				enforceBoundaryT = FPCamera.stageCamera.enforceBoundaryT;
				enforceBoundaryB = FPCamera.stageCamera.enforceBoundaryB;

				FPCamera.stageCamera.enforceBoundaryL = false;
				FPCamera.stageCamera.enforceBoundaryR = false;
				FPCamera.stageCamera.enforceBoundaryT = false;
				FPCamera.stageCamera.enforceBoundaryB = false;

				if (left)
					FPCamera.stageCamera.newXboundaryL = edgeLeft;
				if (right)
					FPCamera.stageCamera.newXboundaryR = edgeRight;
				if (top)
					FPCamera.stageCamera.newYboundaryT = edgeTop;
				if (bottom)
					FPCamera.stageCamera.newYboundaryB = edgeBottom;
            }
		}
		else
		{
			if (playerInRange)
			{
				playerInRange = false;

				FPCamera.stageCamera.SetBoundaries();

				FPCamera.stageCamera.enforceBoundaryL = enforceBoundaryL;
				FPCamera.stageCamera.enforceBoundaryR = enforceBoundaryR;
				FPCamera.stageCamera.enforceBoundaryT = enforceBoundaryT;
				FPCamera.stageCamera.enforceBoundaryB = enforceBoundaryB;
			}
		}
    }
}
