/*
 * Breaks one web segment owned by a DrakeCoccoon. Action_Break, called from the cocoon's death
 * sequence, throws one debris piece per entry of debrisSprites, adds an explosion and then removes
 * the segment from the stage.
 */
using UnityEngine;

public class DCWeb : FPBaseObject {
	public static int classID;

	//Settings
	public DrakeCoccoon parentObject;
	[HideInInspector]
	public int segmentID;
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	//Start is called before the first frame update
	void Start () {
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 32);
		base.objectID = classID;
	}
	
	//Update is called once per frame
	void Update () {
		
	}
	
	void State_Default () {}

	public void Action_Break () {
		for (int i = 0; i < debrisSprites.Length; i++) Action_Debris(i);
		FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
		FPStage.DestroyStageObject(this);
	}
	void Action_Debris (int sprite) {
		Debris debris = FPStage.CreateStageObject(Debris.classID, position.x, position.y) as Debris;
		// The shake is only raised to 10, so a stronger shake already running is kept.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);
		debris.velocity.x = Random.Range(-6.0f, 6.0f);
		// Vertical speed grows with the index, so the pieces fan upward: piece 3 gets 9 more than
		// piece 0.
		debris.velocity.y = Random.Range(0.0f, 2.0f) + (sprite * 3.0f);
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
		debris.scale = this.scale;
	}
}
