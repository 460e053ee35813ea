/*
 * Drives a 2D stage camera made of several orthographic cameras, one per parallax layer plus one
 * for the UI, all drawing into one shared render texture. Start builds those cameras and takes
 * default stage boundaries from the FG_PLANE layer. Each LateUpdate follows the target inside a
 * slack window, adds look-ahead and shake, and clamps the view rectangle to the current
 * boundaries. It then places every layer camera from that view. The current boundaries ease each
 * frame toward the newX/newY targets, which SetBoundaries and other scripts may change at any
 * time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FPCamera : MonoBehaviour
{
	/// <summary>
	/// Set in Start to the instance that started last. The static SetCameraTarget and other scripts
	/// reach the camera only through it, so Start must have run before they use it.
	/// </summary>
	public static FPCamera stageCamera;

	[Header("Boundary Settings")]
	public float xBoundaryL;
	public float xBoundaryR;
	public float yBoundaryT;
	public float yBoundaryB;
    public float xBoundarySpeed = 1F;
    public float yBoundarySpeed = 1F;
    public bool enforceBoundaryL = true;
    public bool enforceBoundaryR = true;
    [HideInInspector]
	public float newXboundaryL;
	[HideInInspector]
	public float newXboundaryR;
	[HideInInspector]
	public float newYboundaryT;
	[HideInInspector]
	public float newYboundaryB;
	public bool enforceBoundaryT;
	public bool enforceBoundaryB;
    public bool enableFallingKO;

    [Header("Zooming Settings")]
    public float zoom = 1F;
    public float zoomMin = 0.5F;
    public float zoomMax = 2F;
    public float zoomSpeed = 0.1F;

    [Header("Screen Settings")]
    public RenderTexture renderTarget;
    public float xSize = 640;
	public float ySize = 360;
	public float xCenter = 0;
	public float yCenter = 0;
	public float xSlack = 16;
	public float ySlack = 32;
	public float lookAheadSize = 64;
	public float lookUpSize = 64;
	public float lookDownSize = -64;
	[HideInInspector]
	public float left;
	[HideInInspector]
	public float top;
	[HideInInspector]
	public float right;
	[HideInInspector]
	public float bottom;

	[Header("Look Settings")]
    [HideInInspector]
    public float lookX = 0;
	[HideInInspector]
	public float lookY = 0;
	[HideInInspector]
	public float lookOffsetX;
	[HideInInspector]
	public float lookOffsetY;

    [Header("Parallax Settings")]
    public ParallaxLayer[] parallaxLayers = new ParallaxLayer[1];
    int layerCount = 0;

    [HideInInspector]
    public FPBaseObject target;
	public FPPlayer targetPlayer;
    [HideInInspector]
    public float xpos;
	[HideInInspector]
	public float ypos;
	[HideInInspector]
	public float shakeX;
	[HideInInspector]
	public float shakeY;
    Vector3 camResult = new Vector3();
    Camera uiCam;

    void OnDrawGizmos()
    {
        if (parallaxLayers.Length > 0)
        {
            Vector3 coordTL = new Vector3(0, 0, 0);
            Vector3 coordTR = new Vector3(parallaxLayers[0].xSize, 0, 0);
            Vector3 coordBL = new Vector3(0, -parallaxLayers[0].ySize, 0);
            Vector3 coordBR = new Vector3(parallaxLayers[0].xSize, -parallaxLayers[0].ySize, 0);
            Gizmos.color = new Color(1f, 1f, 1f, 0.75F);
            Gizmos.DrawLine(coordTL, coordTR);
            Gizmos.DrawLine(coordBL, coordBR);
            Gizmos.DrawLine(coordTL, coordBL);
            Gizmos.DrawLine(coordTR, coordBR);
        }

        Gizmos.color = new Color(0f, 0f, 0f);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
    }

    void Start()
	{ 
        Application.targetFrameRate = 60;

		stageCamera = this;

		// Half the screen size, used as the offset between a view's center and its left and top
		// edges.
		xCenter = xSize * 0.5F;
		yCenter = ySize * 0.5F;

        layerCount = parallaxLayers.Length;
        // Each layer gets its own orthographic camera that sees only its layerMask and draws into
        // renderTarget. A higher layerDepth gives a lower camera depth, so deeper layers render
        // first and nearer ones draw over them.
        for (int i = 0; i < layerCount; ++i)
        {
            GameObject newCamObject = new GameObject();
            parallaxLayers[i].cam = newCamObject.AddComponent<Camera>();
            
            parallaxLayers[i].cam.orthographic = true;
            parallaxLayers[i].cam.eventMask = (int)parallaxLayers[i].layerMask;
            parallaxLayers[i].cam.cullingMask = (int)parallaxLayers[i].layerMask;
            parallaxLayers[i].cam.nearClipPlane = -64;
            parallaxLayers[i].cam.farClipPlane = 256;
            parallaxLayers[i].cam.orthographicSize = 180;

            parallaxLayers[i].cam.depth = -parallaxLayers[i].layerDepth;
            parallaxLayers[i].cam.targetTexture = renderTarget;
            // Only the deepest layer, chosen below, clears the texture, so each later layer draws
            // on top of what is already there.
            parallaxLayers[i].cam.clearFlags = CameraClearFlags.Nothing;
            // Each layer's ySize is stored negative from here on, because stage y runs down from
            // 0. The default bottom boundary and the vertical wrap rely on this sign.
            parallaxLayers[i].ySize = -parallaxLayers[i].ySize;
        }

        // Picks the layer with the largest layerDepth, which draws first, to clear with a solid
        // color. Only depths above -1 qualify, and on a tie the earliest index wins.
        int bgLayer = -1;
        float bgDepth = -1F;
        for (int i = 0; i < layerCount; ++i)
        {
            if (parallaxLayers[i].layerDepth > bgDepth)
            {
                bgDepth = parallaxLayers[i].layerDepth;
                bgLayer = i;
            }
        }
        if (bgLayer > -1)
            parallaxLayers[bgLayer].cam.clearFlags = CameraClearFlags.SolidColor;

        // The UI camera sees only layer 5 (mask 32 = 1 << 5) and keeps half the screen height as
        // its size. It is centered on the rectangle from (0,0) to (xSize,-ySize). Its depth of 1
        // puts it after any layer camera whose depth is below 1.
        GameObject newUICamObject = new GameObject();
        uiCam = newUICamObject.AddComponent<Camera>();
        uiCam.orthographic = true;
        uiCam.eventMask = 32;
        uiCam.cullingMask = 32;
        uiCam.nearClipPlane = -64;
        uiCam.farClipPlane = 256;
        uiCam.orthographicSize = ySize * 0.5F;
        uiCam.depth = 1;
        uiCam.clearFlags = CameraClearFlags.Nothing;
        uiCam.transform.position = new Vector3(xSize * 0.5F, ySize * -0.5F, -10);
        uiCam.targetTexture = renderTarget;

        // Equal boundaries, such as both at 0, mean none were set, so the FG_PLANE layer's size
        // supplies both the live and the target values.
        if (xBoundaryL == xBoundaryR)
        {
            for (int i = 0; i < layerCount; ++i)
            {
                if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
                {
                    xBoundaryL = 0;
                    xBoundaryR = parallaxLayers[i].xSize;
                    newXboundaryL = 0;
                    newXboundaryR = parallaxLayers[i].xSize;
                    break;
                }
            }
        }

        // The layer's ySize is already negative, so a 720-tall layer gives a bottom boundary of
        // -720.
        if (yBoundaryT == yBoundaryB)
        {
            for (int i = 0; i < layerCount; ++i)
            {
                if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
                {
                    yBoundaryT = 0;
                    yBoundaryB = parallaxLayers[i].ySize;
                    newYboundaryT = 0;
                    newYboundaryB = parallaxLayers[i].ySize;
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Resets only the target boundaries to the FG_PLANE extents, and the live boundaries then ease
    /// there over the next frames. It finds nothing before Start has set layerCount.
    /// </summary>
    public void SetBoundaries()
    {
        for (int i = 0; i < layerCount; ++i)
        {
            if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
            {
                newXboundaryL = 0;
                newXboundaryR = parallaxLayers[i].xSize;
                break;
            }
        }

        for (int i = 0; i < layerCount; ++i)
        {
            if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
            {
                newYboundaryT = 0;
                newYboundaryB = parallaxLayers[i].ySize;
                break;
            }
        }
    }

    /// <summary>
    /// If no object has the name, nothing changes. Otherwise target and targetPlayer are each null
    /// when the object lacks that component.
    /// </summary>
    public static void SetCameraTarget(string objectName)
    {
        GameObject newTarget = GameObject.Find(objectName);

        if (newTarget != null)
        {
            stageCamera.target = newTarget.gameObject.GetComponent<FPBaseObject>();
            stageCamera.targetPlayer = newTarget.gameObject.GetComponent<FPPlayer>();
        }
        
    }
    
    /// <summary>
    /// The steps run in this order: follow, look-ahead and player clamping, shake, look smoothing,
    /// view clamping, layer placement, and boundary easing last. Boundary changes therefore only
    /// reach the next frame's view.
    /// </summary>
    void LateUpdate()
    {
        if (target != null)
        {
            float xCoord = target.position.x;
            float yCoord = target.position.y;

            // Dead zone: xpos moves only enough to keep the target within xSlack. With xpos 100
            // and xSlack 16, a target at 120 moves xpos to 104, and one at 110 leaves it alone.
            if (xCoord > xpos + xSlack)
            {
                xpos = xCoord - xSlack;
            }
            else if (xCoord < xpos - xSlack)
            {
                xpos = xCoord + xSlack;
            }

            if (yCoord > ypos + ySlack)
            {
                ypos = yCoord - ySlack;
            }
            else if (yCoord < ypos - ySlack)
            {
                ypos = yCoord + ySlack;
            }

        }

        if (targetPlayer != null)
        {
            // At top ground speed the view leads by lookAheadSize in the running direction and
            // shifts with the slope. With groundAngle 30 and lookAheadSize 64 running right, the
            // shift is 0.5 * 64 * 0.5 = 16.
            if (targetPlayer.onGround)
            {
                if (Mathf.Abs(targetPlayer.groundVel) >= targetPlayer.topSpeed)
                {
                    if (targetPlayer.groundVel < 0)
                    {
                        lookOffsetX = -lookAheadSize;
                        lookOffsetY = Mathf.Sin(Mathf.Deg2Rad * targetPlayer.groundAngle) * lookAheadSize * -0.5F;
                    }
                    else
                    {
                        lookOffsetX = lookAheadSize;
                        lookOffsetY = Mathf.Sin(Mathf.Deg2Rad * targetPlayer.groundAngle) * lookAheadSize * 0.5F;
                    }
                }
                else
                    lookOffsetX = 0;
            }
            else
                lookOffsetX = 0;

            // The whole width of the player is kept inside the target boundaries, and horizontal
            // motion stops on contact.
            if (enforceBoundaryL)
            {
                if (targetPlayer.position.x - targetPlayer.halfWidth < newXboundaryL)
                {
                    targetPlayer.position.x = newXboundaryL + targetPlayer.halfWidth;
                    targetPlayer.velocity.x = 0;
                    targetPlayer.groundVel = 0;
                }
            }
            if (enforceBoundaryR)
            {
                if (targetPlayer.position.x + targetPlayer.halfWidth > newXboundaryR)
                {
                    targetPlayer.position.x = newXboundaryR - targetPlayer.halfWidth;
                    targetPlayer.velocity.x = 0;
                    targetPlayer.groundVel = 0;
                }
            }
            // Vertically the player's center may go up to halfHeight past the line before it is
            // held, and vertical speed is left as it is.
            if (enforceBoundaryT)
            {
                if (targetPlayer.position.y > newYboundaryT + targetPlayer.halfHeight)
                    targetPlayer.position.y = newYboundaryT + targetPlayer.halfHeight;
            }
            if (enforceBoundaryB)
            {
                if (targetPlayer.position.y < newYboundaryB - targetPlayer.halfHeight)
                {
                    targetPlayer.position.y = newYboundaryB - targetPlayer.halfHeight;
                }
            }

            // screenShake counts down in FPStage.deltaTime units. The jitter spans half of it
            // either way and is capped at ±15 once screenShake reaches 30.
            if (targetPlayer.screenShake > 0)
            {
                targetPlayer.screenShake -= FPStage.deltaTime;

                shakeX = Random.Range(Mathf.Min(targetPlayer.screenShake, 30) * -0.5F, Mathf.Min(targetPlayer.screenShake, 30) * 0.5F);
                shakeY = Random.Range(Mathf.Min(targetPlayer.screenShake, 30) * -0.5F, Mathf.Min(targetPlayer.screenShake, 30) * 0.5F);
            }
            else if (shakeX != 0 || shakeY != 0)
            {
                shakeX = 0;
                shakeY = 0;
            }
        }

        // Camera controlling
        if (lookX < lookOffsetX)
        {
            // lookX moves at a fixed 3 per deltaTime unit and stops exactly on its target, so a
            // 64-unit lead needs about 21 units of deltaTime.
            lookX += 3 * FPStage.deltaTime;

            if (lookX > lookOffsetX)
                lookX = lookOffsetX;
        }
        else if (lookX > lookOffsetX)
        {
            lookX -= 3 * FPStage.deltaTime;

            if (lookX < lookOffsetX)
                lookX = lookOffsetX;
        }

        if (lookY < lookOffsetY)
        {
            // lookY closes a tenth of the gap each frame, whatever deltaTime is: going from 0
            // toward 16 it reads 1.6, then 3.04.
            lookY = (lookY * 9 + lookOffsetY) * 0.1F;

            if (lookY > lookOffsetY)
                lookY = lookOffsetY;
        }
        else if (lookY > lookOffsetY)
        {
            lookY = (lookY * 9 + lookOffsetY) * 0.1F;

            if (lookY < lookOffsetY)
                lookY = lookOffsetY;
        }

        // Cleared so the slope shift lasts only while the look-ahead branch keeps setting it every
        // frame.
        lookOffsetY = 0F;

        left = xpos - (xCenter * zoom) + lookX;
        right = xpos + (xCenter * zoom) + lookX;
        top = ypos + (yCenter * zoom) + lookY;
        bottom = ypos - (yCenter * zoom) + lookY;

        // A view past a boundary is pushed back inside and keeps its size unless the stage is
        // narrower. With xSize 640, zoom 1 and boundaries 0 and 500, the view becomes 0 to 500.
        if (left < xBoundaryL)
        {
            left = xBoundaryL;
            right = xBoundaryL + (xSize * zoom);
            if (right > xBoundaryR)
                right = xBoundaryR;
        }
        else if (right > xBoundaryR)
        {
            right = xBoundaryR;
            left = xBoundaryR - (xSize * zoom);
            if (left < xBoundaryL)
                left = xBoundaryL;
        }

        if (top > yBoundaryT)
        {
            top = yBoundaryT;
            bottom = yBoundaryT - (ySize * zoom);
            if (bottom < yBoundaryB)
                bottom = yBoundaryB;
        }
        else if (bottom < yBoundaryB)
        {
            bottom = yBoundaryB;
            top = yBoundaryB + (ySize * zoom);
            if (top > yBoundaryT)
                top = yBoundaryT;
        }

        // The applied zoom drops to the span left after clamping, so narrow areas are filled
        // rather than shown past their edge. The 500-wide case gives 500 / 640 ≈ 0.78.
        float zoomResult = zoom;
        float xSpanZoom = (right - left) / xSize;
        float ySpanZoom = (top - bottom) / ySize;

        if (xSpanZoom < zoomResult)
            zoomResult = xSpanZoom;

        if (ySpanZoom < zoomResult)
            zoomResult = ySpanZoom;

        // The top-left corner of an unzoomed view around the clamped center, plus shake; the
        // parallax factors scale this point.
        float camX = (right + left) * 0.5F + shakeX - xCenter;
        float camY = (top + bottom) * 0.5F + shakeY + yCenter;

        ParallaxLayer layer;
        for (int i = 0; i < layerCount; ++i)
        {
            layer = parallaxLayers[i];

            // Auto-scroll builds up per layer. With wrapX, the offset is brought back into
            // 0..xSize by one step and the final position wraps with Mathf.Repeat, so the layer
            // tiles.
            layer.xMovePos += layer.xMoveSpeed * FPStage.deltaTime;
            layer.yMovePos += layer.yMoveSpeed * FPStage.deltaTime;

            if (layer.wrapX)
            {
                if (layer.xMovePos < 0)
                    layer.xMovePos += layer.xSize;
                else if (layer.xMovePos > layer.xSize)
                    layer.xMovePos -= layer.xSize;

                layer.xpos = Mathf.Repeat((camX * layer.xFactor) + layer.xMovePos, layer.xSize);
            }
            else
                layer.xpos = (camX * layer.xFactor) + layer.xMovePos;


            if (layer.wrapY)
            {
                // The layer's ySize is negative here, so these steps keep yMovePos between ySize
                // and 0.
                if (layer.yMovePos > 0)
                    layer.yMovePos += layer.ySize;
                else if (layer.yMovePos < layer.ySize)
                    layer.yMovePos -= layer.ySize;

                // ySize was negated in Start, so the vertical wrap is mirrored: it keeps the position
                // within one tile height below 0.
                layer.ypos = -Mathf.Repeat(-((camY * layer.yFactor) + layer.yMovePos), -layer.ySize);
            }
            else
                layer.ypos = (camY * layer.yFactor) + layer.yMovePos;

            // Floored so layer cameras snap to whole units, then shifted back by half the screen
            // to the camera center.
            camResult.x = Mathf.Floor(layer.xpos) + xCenter;
            camResult.y = Mathf.Floor(layer.ypos) - yCenter;
            camResult.z = -10F;
            layer.cam.transform.position = camResult;
            // zoomFactor blends between no zoom and the applied zoom. With yCenter 180, zoomFactor
            // 1 and zoom 0.78 the size is 140.4, and zoomFactor 0 keeps 180.
            layer.cam.orthographicSize = yCenter * ((1F - layer.zoomFactor) * 1F + layer.zoomFactor * zoomResult);
        }

        float spanAdjust = 0;
        
        // A boundary moving inward eases a tenth of the gap per frame, so 0 toward 100 gives 10,
        // then 19. One moving outward steps 20 per frame plus the player's speed toward that side,
        // capped at the target.
        if (xBoundaryL < newXboundaryL)
        {
            xBoundaryL = (xBoundaryL * 9F + newXboundaryL) * 0.1F;
        }
        else if (xBoundaryL > newXboundaryL)
        {
            // Only leftward speed counts: the more negative of velocity.x and groundVel, or 0.
            if (targetPlayer != null)
                spanAdjust = Mathf.Min(Mathf.Min(targetPlayer.velocity.x, targetPlayer.groundVel), 0F);

            xBoundaryL = Mathf.Max(xBoundaryL - 20F + spanAdjust, newXboundaryL);
        }

        spanAdjust = 0;
        if (xBoundaryR > newXboundaryR)
        {
            xBoundaryR = (xBoundaryR * 9F + newXboundaryR) * 0.1F;
        }
        else if (xBoundaryR < newXboundaryR)
        {
            if (targetPlayer != null)
                spanAdjust = Mathf.Max(Mathf.Max(targetPlayer.velocity.x, targetPlayer.groundVel), 0F);

            xBoundaryR = Mathf.Min(xBoundaryR + 20F + spanAdjust, newXboundaryR);
        }

        spanAdjust = 0;
        // Vertical boundaries follow the same rule, using only velocity.y.
        if (yBoundaryT > newYboundaryT)
        {
            yBoundaryT = (yBoundaryT * 9F + newYboundaryT) * 0.1F;
        }
        else if (yBoundaryT < newYboundaryT)
        {
            if (targetPlayer != null)
                spanAdjust = Mathf.Max(targetPlayer.velocity.y, 0);

            yBoundaryT = Mathf.Min(yBoundaryT + 20F + spanAdjust, newYboundaryT);
        }

        spanAdjust = 0;
        if (yBoundaryB < newYboundaryB)
        {
            yBoundaryB = (yBoundaryB * 9F + newYboundaryB) * 0.1F;
        }
        else if (yBoundaryB > newYboundaryB)
        {
            if (targetPlayer != null)
                spanAdjust = Mathf.Min(targetPlayer.velocity.y, 0);

            yBoundaryB = Mathf.Max(yBoundaryB - 20F + spanAdjust, newYboundaryB);
        }
    }
}
