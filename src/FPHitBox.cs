using System;

/// <summary>
/// A box given as offsets from its owner's position (y up). FPCollision ignores boxes that are not enabled;
/// visible only draws the gizmo outline.
/// </summary>
[Serializable]
public struct FPHitBox {
	public float left;
	public float top;
	public float right;
	public float bottom;
	public bool enabled;
	public bool visible;
}
