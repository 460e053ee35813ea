using UnityEngine;

/// <summary>
/// The game's input bindings, read through InputControl.
/// </summary>
public static class Controls {

	public class Buttons {
		public KeyMapping left = new KeyMapping("Left", KeyCode.LeftArrow);
		public KeyMapping right = new KeyMapping("Right", KeyCode.RightArrow);
		public KeyMapping jump = new KeyMapping("Jump", KeyCode.Z);
		public KeyMapping attack = new KeyMapping("Attack", KeyCode.X);
		public KeyMapping special = new KeyMapping("Special", KeyCode.C);
		public KeyMapping guard = new KeyMapping("Guard", KeyCode.A);
	}

	public class Axes {
		public Axis vertical = new Axis("Vertical", KeyCode.DownArrow, KeyCode.UpArrow);
	}

	public static Buttons buttons = new Buttons();
	public static Axes axes = new Axes();

	// How far the vertical axis must be pushed to count as up or down.
	public static float sensitivity = 0.5f;
}
