using UnityEngine;

/// <summary>
/// Overlap tests between hitboxes (offsets from each object's position) and against the terrain. Boxes that
/// are not enabled never touch anything.
/// </summary>
public static class FPCollision {

	// Boxes in their objects' own frames: mirrored when the object's scale is flipped (left..right becoming
	// -right..-left), then rotated by its angle about its position.
	public static bool CheckOOBB (FPBaseObject a, FPHitBox hbA, FPBaseObject b, FPHitBox hbB) {
		if (!hbA.enabled || !hbB.enabled) {
			return false;
		}
		Vector2[] cornersA = Corners(a.position, Mirrored(a, hbA), a.angle);
		Vector2[] cornersB = Corners(b.position, Mirrored(b, hbB), b.angle);
		return !Separated(cornersA, cornersB, a.angle) && !Separated(cornersA, cornersB, b.angle);
	}

	// Boxes kept upright.
	public static bool CheckAABB (FPBaseObject a, FPHitBox hbA, FPBaseObject b, FPHitBox hbB) {
		if (!hbA.enabled || !hbB.enabled) {
			return false;
		}
		return a.position.x + hbA.left <= b.position.x + hbB.right && a.position.x + hbA.right >= b.position.x + hbB.left
			&& a.position.y + hbA.bottom <= b.position.y + hbB.top && a.position.y + hbA.top >= b.position.y + hbB.bottom;
	}

	// Pushes other out of the solid box by the shortest way and returns the side of the solid it was
	// pushed to: 0 none, 1 top, 2 left, 3 right, 4 bottom.
	public static int SolidAABB (FPBaseObject solid, FPHitBox hbSolid, FPBaseObject other, FPHitBox hbOther) {
		if (!CheckAABB(solid, hbSolid, other, hbOther)) {
			return 0;
		}
		float top = (solid.position.y + hbSolid.top) - (other.position.y + hbOther.bottom);
		float left = (other.position.x + hbOther.right) - (solid.position.x + hbSolid.left);
		float right = (solid.position.x + hbSolid.right) - (other.position.x + hbOther.left);
		float bottom = (other.position.y + hbOther.top) - (solid.position.y + hbSolid.bottom);
		float least = Mathf.Min(Mathf.Min(top, left), Mathf.Min(right, bottom));
		if (least == top) {
			other.position.y += top;
			return 1;
		}
		if (least == left) {
			other.position.x -= left;
			return 2;
		}
		if (least == right) {
			other.position.x += right;
			return 3;
		}
		other.position.y -= bottom;
		return 4;
	}

	// A circle of the radius around the object's position against terrain colliders in its collisionLayer
	// (every layer when it has none).
	public static bool CheckTerrainCircle (FPBaseObject obj, float radius) {
		return IsTerrain(Physics2D.OverlapCircleAll(obj.position, radius, TerrainMask(obj)));
	}

	public static bool CheckTerrainOOBB (FPBaseObject obj, FPHitBox hb) {
		if (!hb.enabled) {
			return false;
		}
		Vector2 centre = new Vector2((hb.left + hb.right) * 0.5f, (hb.top + hb.bottom) * 0.5f);
		centre = Quaternion.Euler(0, 0, obj.angle) * centre;
		Vector2 size = new Vector2(hb.right - hb.left, hb.top - hb.bottom);
		return IsTerrain(Physics2D.OverlapBoxAll(obj.position + centre, size, obj.angle, TerrainMask(obj)));
	}

	static int TerrainMask (FPBaseObject obj) {
		return (obj.collisionLayer != 0) ? obj.collisionLayer : ~0;
	}

	static bool IsTerrain (Collider2D[] hits) {
		foreach (Collider2D hit in hits) {
			if (hit.tag == "Terrain Solid" || hit.tag == "Terrain Platform") {
				return true;
			}
		}
		return false;
	}

	static FPHitBox Mirrored (FPBaseObject obj, FPHitBox hb) {
		if (obj.scale.x < 0) {
			float left = hb.left;
			hb.left = -hb.right;
			hb.right = -left;
		}
		return hb;
	}

	static Vector2[] Corners (Vector2 position, FPHitBox hb, float angle) {
		Quaternion rotation = Quaternion.Euler(0, 0, angle);
		Vector2[] corners = {
			new Vector2(hb.left, hb.bottom), new Vector2(hb.right, hb.bottom),
			new Vector2(hb.right, hb.top), new Vector2(hb.left, hb.top)
		};
		for (int i = 0; i < 4; i++) {
			corners[i] = position + (Vector2)(rotation * corners[i]);
		}
		return corners;
	}

	// True when the two boxes' corners do not overlap along one of the axes of a box turned by angle.
	static bool Separated (Vector2[] a, Vector2[] b, float angle) {
		for (int axis = 0; axis < 2; axis++) {
			float radians = (angle + axis * 90) * Mathf.Deg2Rad;
			Vector2 normal = new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
			float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
			for (int i = 0; i < 4; i++) {
				float pa = a[i].x * normal.x + a[i].y * normal.y;
				float pb = b[i].x * normal.x + b[i].y * normal.y;
				minA = Mathf.Min(minA, pa); maxA = Mathf.Max(maxA, pa);
				minB = Mathf.Min(minB, pb); maxB = Mathf.Max(maxB, pb);
			}
			if (maxA < minB || maxB < minA) {
				return true;
			}
		}
		return false;
	}
}
