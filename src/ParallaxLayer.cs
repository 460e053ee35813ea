using System;
using UnityEngine;

/// <summary>
/// One parallax plane drawn by FPCamera through its own camera; the FG_PLANE layer gives the stage bounds.
/// </summary>
[Serializable]
public class ParallaxLayer {
	public StageLayerIDs layerMask;
	public float layerDepth;
	public float xSize;
	public float ySize;
	public float xFactor;
	public float yFactor;
	public float zoomFactor;
	public float xMoveSpeed;
	public float yMoveSpeed;
	public bool wrapX;
	public bool wrapY;
	[HideInInspector] public float xMovePos;
	[HideInInspector] public float yMovePos;
	[HideInInspector] public float xpos;
	[HideInInspector] public float ypos;
	[HideInInspector] public Camera cam;
}
