using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage manager, placed first in every stage. It keeps the stage clock, the registry of object types
/// with their live objects and pools, switches objects on and off around the camera, holds the checkpoint,
/// and hands Player 1 its input.
/// </summary>
public class FPStage : MonoBehaviour {

	// Frame units (1 for one 60 Hz frame) times the game speed; 0 while paused.
	public static float deltaTime = 1f;
	public static FPStageState state;
	// True once the objects placed in the stage have started and registered.
	public static bool objectsRegistered;
	// The stage's time in seconds; it runs while timeEnabled (a clear or a last-life KO stops it).
	public static float time;
	public static bool timeEnabled = true;

	public static bool checkpointEnabled;
	public static Vector2 checkpointPos;
	public static int checkpointCrystals;
	public static int checkpointTotalCrystals;
	public static int checkpointLives;
	public static bool checkpointHasSpecialItem;

	static float gameSpeed = 1f;

	// Type ids start at 1; 0 and -1 (the classIDs of types not registered) find nothing.
	static List<ObjectType> objectTypes = new List<ObjectType>();
	static Dictionary<string, int> objectTypeIDs = new Dictionary<string, int>();
	static HashSet<FPBaseObject> liveObjects = new HashSet<FPBaseObject>();

	class ObjectType {
		public string name;
		// Live objects in registration order; destroyed ones are dropped at the start of the next frame,
		// so a ForEach running while they are destroyed keeps its place.
		public List<FPBaseObject> objects = new List<FPBaseObject>();
		public List<FPBaseObject> pool = new List<FPBaseObject>();
		public int poolSize;
		public FPBaseObject template;
	}

	void Awake () {
		objectTypes = new List<ObjectType>();
		objectTypes.Add(null);
		objectTypeIDs = new Dictionary<string, int>();
		liveObjects = new HashSet<FPBaseObject>();
		objectsRegistered = false;
		time = 0f;
		timeEnabled = true;
		state = FPStageState.STATE_RUNNING;
		gameSpeed = 1f;
		UpdateDeltaTime();
	}

	void Update () {
		UpdateDeltaTime();
		for (int i = 1; i < objectTypes.Count; i++) {
			objectTypes[i].objects.RemoveAll(o => !liveObjects.Contains(o) || o == null);
		}

		if (!objectsRegistered) {
			// Every object placed in the stage ran its Start before this first Update. Placed objects of
			// types without a pool are handed out once, as spawned ones are.
			objectsRegistered = true;
			for (int i = 1; i < objectTypes.Count; i++) {
				if (objectTypes[i].poolSize == 0) {
					foreach (FPBaseObject obj in objectTypes[i].objects.ToArray()) {
						obj.ObjectCreated();
					}
				}
			}
			RestoreCheckpoint();
		}

		UpdateActivation();
		GivePlayerInput();
	}

	// After every object's Update, so the frame that stops the time does not count.
	void LateUpdate () {
		if (timeEnabled) {
			time += deltaTime / 60f;
		}
	}

	static void UpdateDeltaTime () {
		deltaTime = (state == FPStageState.STATE_PAUSED) ? 0f : Time.deltaTime * 60f * gameSpeed;
	}

	public static void SetGameSpeed (float speed) {
		gameSpeed = speed;
		UpdateDeltaTime();
	}

	// Objects in XY_RANGE mode run only while their position is within activationRange of the camera's view.
	static void UpdateActivation () {
		FPCamera cam = FPCamera.stageCamera;
		foreach (FPBaseObject obj in liveObjects) {
			if (obj == null) {
				continue;
			}
			bool active = true;
			if (obj.activationMode == FPActivationMode.XY_RANGE && cam != null) {
				active = obj.position.x >= cam.left - obj.activationRange.x && obj.position.x <= cam.right + obj.activationRange.x
					&& obj.position.y <= cam.top + obj.activationRange.y && obj.position.y >= cam.bottom - obj.activationRange.y;
			}
			if (obj.gameObject.activeSelf != active) {
				obj.gameObject.SetActive(active);
			}
		}
	}

	static FPPlayer FindPlayer1 () {
		GameObject playerObject = GameObject.Find("Player 1");
		return (playerObject != null) ? playerObject.GetComponent<FPPlayer>() : null;
	}

	static void GivePlayerInput () {
		FPPlayer player = FindPlayer1();
		if (player != null && player.inputMethod == null) {
			player.inputMethod = player.GetInputFromPlayer1;
		}
	}

	// A stage started from a checkpoint gives Player 1, once, what was recorded there; her Start has
	// skipped the crystal and life powerups, and her first state puts her on the checkpoint.
	static void RestoreCheckpoint () {
		FPPlayer player = FindPlayer1();
		if (checkpointEnabled && player != null) {
			player.crystals = checkpointCrystals;
			player.totalCrystals = checkpointTotalCrystals;
			player.lives = checkpointLives;
			player.hasSpecialItem = checkpointHasSpecialItem;
		}
	}

	// Called from each object's Start. The type name keeps one id for every call; the object joins the
	// type's live objects, and a count above 0 makes the stage keep that many clones of it for
	// CreateStageObject.
	public static int RegisterObjectType (GameObject obj, string typeName, int count = 0) {
		int id;
		if (!objectTypeIDs.TryGetValue(typeName, out id)) {
			id = objectTypes.Count;
			objectTypes.Add(new ObjectType { name = typeName });
			objectTypeIDs[typeName] = id;
		}
		ObjectType type = objectTypes[id];
		FPBaseObject baseObject = FindComponent(obj, typeName);
		if (baseObject != null && !type.pool.Contains(baseObject) && !liveObjects.Contains(baseObject)) {
			type.objects.Add(baseObject);
			liveObjects.Add(baseObject);
			if (type.template == null) {
				type.template = baseObject;
			}
		}
		if (count > type.poolSize) {
			type.poolSize = count;
		}
		return id;
	}

	static FPBaseObject FindComponent (GameObject obj, string typeName) {
		foreach (FPBaseObject component in obj.GetComponents<FPBaseObject>()) {
			if (component.GetType().Name == typeName) {
				return component;
			}
		}
		return obj.GetComponent<FPBaseObject>();
	}

	public static int FindObjectType (string typeName) {
		int id;
		return objectTypeIDs.TryGetValue(typeName, out id) ? id : -1;
	}

	static ObjectType GetObjectType (int classID) {
		return (classID > 0 && classID < objectTypes.Count) ? objectTypes[classID] : null;
	}

	// Hands out a free pooled object of the type at (x, y), already started, after calling its
	// ObjectCreated. When every pooled object is in use, the one handed out longest ago is reused.
	public static FPBaseObject CreateStageObject (int classID, float x, float y) {
		ObjectType type = GetObjectType(classID);
		if (type == null || type.template == null) {
			return null;
		}
		FPBaseObject obj = type.pool.Find(o => o != null && !liveObjects.Contains(o));
		if (obj == null && type.poolSize > 0 && type.pool.Count >= type.poolSize) {
			obj = type.pool[0];
			liveObjects.Remove(obj);
		}
		if (obj == null) {
			obj = Instantiate(type.template);
			obj.gameObject.SetActive(true);
			type.pool.Add(obj);
			Engine.StartNow(obj.gameObject);
		}
		type.pool.Remove(obj);
		type.pool.Add(obj);

		obj.position = new Vector2(x, y);
		obj.transform.position = new Vector3(x, y, obj.transform.position.z);
		if (!type.objects.Contains(obj)) {
			type.objects.Add(obj);
		}
		liveObjects.Add(obj);
		obj.gameObject.SetActive(true);
		obj.ObjectCreated();
		return obj;
	}

	// Takes the object off the stage: a pooled object is switched off until it is handed out again,
	// a placed one is destroyed. Calling it again does nothing.
	public static void DestroyStageObject (FPBaseObject obj) {
		if (obj == null || !liveObjects.Remove(obj)) {
			return;
		}
		obj.gameObject.SetActive(false);
		ObjectType type = GetObjectType(FindObjectType(obj.GetType().Name));
		if (type == null || !type.pool.Contains(obj)) {
			Destroy(obj.gameObject);
		}
	}

	// Steps obj through the live objects of one type, active or not: null starts at the first, each call
	// moves to the next, and false (with obj null) ends the walk.
	public static bool ForEach (int classID, ref FPBaseObject obj) {
		ObjectType type = GetObjectType(classID);
		if (type != null) {
			int i = (obj == null) ? 0 : type.objects.IndexOf(obj) + 1;
			for (; i < type.objects.Count; i++) {
				FPBaseObject next = type.objects[i];
				if (next != null && liveObjects.Contains(next)) {
					obj = next;
					return true;
				}
			}
		}
		obj = null;
		return false;
	}
}
