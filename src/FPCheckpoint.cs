/*
 * Records a checkpoint when a player enters a rectangle around this object, copying that player's
 * crystals, lives and special item into FPStage's checkpoint state.
 */
using UnityEngine;

public class FPCheckpoint : MonoBehaviour
{
	[Header("Checkpoint Settings")]
	public Vector2 range;
	public Vector2 offset;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0.7F, 0f, 0.4F);
        Gizmos.DrawCube(transform.position + new Vector3(offset.x, offset.y, transform.position.z), new Vector3(range.x, range.y, 1.2F));
        Gizmos.color = new Color(0f, 0f, 0f);
        Gizmos.DrawCube(transform.position, new Vector3(32, 64, 1));
    }

    void Start()
    {
    }
    
    void Update()
    {
		// Skips the scan once this checkpoint is the stored one. The comparison uses the object's
		// position, not the offset area's center.
		if (FPStage.checkpointPos.x != transform.position.x || FPStage.checkpointPos.y != transform.position.y)
        {
			FPBaseObject currentObject = null;
			FPPlayer player;
			// ForEach walks every FPPlayer through the ref cursor, starting from null. If several
			// players are in range, the last one visited supplies the saved values.
			while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
			{
				player = (FPPlayer)currentObject;
				// Here range is a half-extent around position plus offset, with exclusive edges.
				if (player.position.x > transform.position.x + offset.x - range.x && player.position.x < transform.position.x + offset.x + range.x)
				{
					if (player.position.y > transform.position.y + offset.y - range.y && player.position.y < transform.position.y + offset.y + range.y)
					{
						FPStage.checkpointPos.x = transform.position.x;
						FPStage.checkpointPos.y = transform.position.y;
						FPStage.checkpointCrystals = player.crystals;
						FPStage.checkpointTotalCrystals = player.totalCrystals;
						FPStage.checkpointLives = player.lives;
						FPStage.checkpointEnabled = true;
						FPStage.checkpointHasSpecialItem = player.hasSpecialItem;
					}
                }
			}
		}
    }
}
