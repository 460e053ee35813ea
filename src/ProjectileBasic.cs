using UnityEngine;

public class ProjectileBasic : FPBaseObject
{
	public static int classID = -1;
	public string faction;
	public float attackPower;
	public float gravityStrength;
	public float explodeTimer = -1;
	public FPExplodeType explodeType;
	public FPHitBox hbTouch;
	public AudioClip sfxExplode;
	public AudioClip sfxEnemyHit;
	[HideInInspector]
	public FPBaseObject parentObject;
	[HideInInspector]
	public bool collision;
	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public RuntimeAnimatorController animatorController;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}
}
