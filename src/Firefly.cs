/*
 * Moves a firefly on a looping path around where it was placed, with radii, phases and animation
 * start derived from its start coordinates, so fireflies at different spots move out of step
 * without random numbers.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Random = UnityEngine.Random;
using Rng = System.Random;

public class Firefly : FPBaseObject
{
    public static int classID = -1;

    private Vector2 range;
    private Vector2 offset;
    private Vector2 start;

    #region init

    private void Start()
    {
        start.x = transform.position.x;
        start.y = transform.position.y;
        // Ranges come out between 100 and 260 horizontally and 100 and 200 vertically.
        range.x = Mathf.Abs(Mathf.Sin(start.x)) * 160 + 100;
        range.y = Mathf.Abs(Mathf.Sin(start.y)) * 100 + 100;
        offset.x = Mathf.Abs(Mathf.Cos(start.x)) * 360;
        offset.y = Mathf.Abs(Mathf.Cos(start.y)) * 360;
        // The third argument is a normalized start time between 0 and 1.
        GetComponent<Animator>().Play("DV_firefly", -1, Mathf.Abs(Mathf.Sin(start.x + start.y)));

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }

    private void Update()
    {
        position.x = start.x + Mathf.Cos(Mathf.Deg2Rad * offset.x) * range.x;
        position.y = start.y + Mathf.Sin(Mathf.Deg2Rad * offset.y) * range.y;

        // Horizontal phase advances 1 degree per deltaTime and vertical half as fast, so a
        // horizontal loop takes 360 units and a vertical one 720.
        offset.x += FPStage.deltaTime;
        offset.y += 0.5f * FPStage.deltaTime;
        if (offset.x >= 360)
            offset.x -= 360;
        if (offset.y >= 360)
            offset.y -= 360;
    }
    #endregion
}
