using System;

/// <summary>
/// The buttons a player holds (Hold) and has just pressed this frame (Press).
/// </summary>
[Serializable]
public struct FPPlayerInput {
	public bool left;
	public bool right;
	public bool up;
	public bool down;
	public bool jumpPress;
	public bool jumpHold;
	public bool attackPress;
	public bool attackHold;
	public bool specialPress;
	public bool specialHold;
	public bool guardPress;
	public bool guardHold;
}
