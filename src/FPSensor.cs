using System;
using UnityEngine;

/// <summary>
/// One terrain sensor line of FPBase360: where the cast starts, ends, the grip start inside the body, and
/// the last hit.
/// </summary>
[Serializable]
public struct FPSensor {
	public Vector2 start;
	public Vector2 end;
	public Vector2 gripStart;
	public RaycastHit2D[] result;
	public bool collision;
}
