/*
 * Emits one unparented TinySplash every frame near position plus spawnOffset, at a random offset
 * of ±10 in x and 0 to 10 in y.
 */
using IDHash = System.Int32;

using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class WaterFountainBase : FPBaseObject
{
    public static IDHash classID;

    [Header("Fountain Settings")]
    public Vector2 spawnOffset;

    private void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    private void Update()
    {
        float xSpawn = UnityEngine.Random.Range(-10f, 10f);
        float ySpawn = UnityEngine.Random.Range(0f, 10f);
        TinySplash splash = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, position.x + spawnOffset.x + xSpawn, position.y + spawnOffset.y + ySpawn);
        splash.parentObject = null;
        // Velocity is half the offset plus 1 upward, so an offset of (4, 10) gives (2, 6).
        splash.velocity.x = xSpawn * .5f;
        splash.velocity.y = ySpawn * .5f + 1f;
        splash.xOffset = xSpawn;
        splash.yOffset = ySpawn;
    }
}
