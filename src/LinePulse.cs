/*
 * An expanding ring drawn by a LineRenderer in local space, its radii growing 6 per time unit from
 * zero. Once xRadius passes 120, it drops an airborne ItemCrystal and a WhiteBurst at every second
 * ring point and destroys itself. Start allocates the vertex cache that Action_DrawCircle fills
 * and Action_SpawnCrystals reads.
 */
using UnityEngine;

public class LinePulse : FPBaseObject {
	
	public static int classID; // Set automatically on stage start
	
	public int segments;
	
	Vector3[] lineRendererVertices;
	
	public float xRadius = 0;
	public float yRadius = 0;
	
	LineRenderer line;

	private void Start() {
		line = gameObject.GetComponent<LineRenderer>();
		
		line.SetVertexCount(segments+1);
		line.useWorldSpace = false;
		
		lineRendererVertices = new Vector3[segments + 1];
		
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 16);
		objectID = classID;
	}
	
	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		xRadius = 0;
		yRadius = 0;
		
		Action_DrawCircle();
	}
	
	private void Update() {
		// Destroy this object if it goes too far away
		if (position.x < 0) {
			FPStage.DestroyStageObject(this);
		}
		// Drawing precedes growth, so the cached vertices used for crystals hold the radius from
		// before this frame's increase.
		Action_DrawCircle();
		xRadius += FPStage.deltaTime * 6;
		yRadius += FPStage.deltaTime * 6;
		if(xRadius > 120) {
			// Spawn crystals in each circle line point when the circle grows radius
			Action_SpawnCrystals();
		}
	}
	
	private void Action_DrawCircle () {
		
		float x;
		float y;
		float z = -1f;
		
		float angle = 20f;
		
		// segments+1 points, starting at 20° and stepping 360/segments, close the loop. With 8
		// segments the angles are 20, 65 … 380, so the last point meets the first.
		for (int i = 0; i < (segments + 1); i++) {
			x = Mathf.Sin (Mathf.Deg2Rad * angle) * xRadius;
			y = Mathf.Cos (Mathf.Deg2Rad * angle) * yRadius;
			
			line.SetPosition(i,new Vector3(x,y,z) );
			lineRendererVertices[i] = new Vector3(x,y,z);
			
			angle += (360f / segments);
		}

	}
	
	private void Action_SpawnCrystals() {
		ItemCrystal crystal;
		// Only even indices are used: 8 segments spawn at points 0, 2, 4 and 6, while an odd count
		// such as 7 gives 3 crystals.
		for(int i=0;i<segments/2;i++) {
			crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + lineRendererVertices[i*2].x, position.y + lineRendererVertices[i*2].y);
			crystal.state = new FPObjectState(crystal.State_ReleasedInAir);
			FPStage.CreateStageObject(WhiteBurst.classID, position.x + lineRendererVertices[i*2].x, position.y + lineRendererVertices[i*2].y);
		}
		FPStage.DestroyStageObject(this); // Destroy pulse when done
	}
}
