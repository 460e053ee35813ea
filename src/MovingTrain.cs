/*
 * Runs a platform that starts moving once a player is inside a trigger range. It travels at
 * moveSpeed until it has covered distanceToTravel from its start, then parks at (-999, 999) and
 * waits again. While moving, it carries players and MeteorRollers grounded on its collider and not
 * touching a wall. It sits at its start height only inside the show window. genericTimer gates
 * everything: nothing runs until it reaches respawnDelay.
 */
using UnityEngine;

public class MovingTrain : FPBaseObject
{
    new public static int classID;

    [Header("MovingTrain Settings")]
    public float triggerStartX;
    public float triggerEndX;
    public float triggerShowX;
    public float triggerHideX;

    public float startingXOffset;

    public float respawnDelay;

    public bool playSounds;

    Vector2 start;
    bool active;
    Collider2D colliderPlatform;

    float genericTimer;
    Vector2 playerVelocity;

    bool xOffsetTriggered;

    public float moveSpeed = 20;
    public float distanceToTravel = 4000;

    private void OnDrawGizmos()
    {
        // Marks the run's end point with a sprite-sized wire box placed distanceToTravel from the
        // placed position.
        if(GetComponent<Collider2D>() != null)
        {
            Gizmos.color = new Color(1, 0.5f, 0, 1);

            Vector3 pos;
            pos.z = 0;

            Vector3 size;
            size.z = 1;

            Sprite sprite;
            sprite = this.GetComponent<SpriteRenderer>().sprite;
            size.x = sprite.bounds.size.x;
            size.y = sprite.bounds.size.y;

            pos.y = transform.position.y;
            pos.x = transform.position.x + distanceToTravel;

            Gizmos.DrawWireCube(pos, size);
        }
    }

    void Start()
    {
        start.x = transform.position.x;
        start.y = transform.position.y;

        // Parks the train off-screen until it is first triggered; start keeps the placed position.
        transform.position = new Vector3(-999, 999, transform.position.z);

        colliderPlatform = GetComponent<Collider2D>();

        base.Start();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
        objectID = classID;
    }

    // Update is called once per frame
    void Update()
    {
        // Activation resets the timer and this branch comes before movement, so an activated train
        // waits respawnDelay at start.x before moving. After a run the timer is already past the
        // delay, so trigger checks resume at once.
        if (genericTimer < respawnDelay)
            genericTimer += FPStage.deltaTime;
        else if (!active)
        {
            genericTimer = 0;

            //Trigger check
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
            {
                FPPlayer player = (FPPlayer)currentObject;
                if (player.position.x > triggerStartX && player.position.x < triggerEndX)
                {
                    active = true;
                    position.x = start.x;

                    // The offset is applied after position.x is set, so the first run starts at
                    // the placed x. For example, with start 100 and offset 500, later runs start
                    // from 600 and every run ends past 600 + distanceToTravel.
                    if (!xOffsetTriggered)
                    {
                        start.x += startingXOffset;
                        xOffsetTriggered = true;
                    }
                }
            }
        }
        else
        {
            //Movement
            position.x += moveSpeed * FPStage.deltaTime;

            if (colliderPlatform != null)
            {
                //MoveObjects (That are standing on platform)
                FPBaseObject currentObject = null;
                while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
                {
                    FPPlayer player = (FPPlayer)currentObject;
                    // Grounded riders move by the train's step and get its velocity; wall contact
                    // stops the carry.
                    if ((player.colliderWall == null) && player.colliderGround == colliderPlatform)
                    {
                        player.position.x += moveSpeed * FPStage.deltaTime;

                        playerVelocity = new Vector2(moveSpeed, 0);
                        player.currentPlatformVelocity = playerVelocity;
                    }
                    else if(player.currentPlatformVelocity == playerVelocity)
                    {
                        player.currentPlatformVelocity = new Vector2(0, 0);
                        playerVelocity = new Vector2(0, 0);
                    }
                }

                currentObject = null;
                while (FPStage.ForEach(MeteorRoller.classID, ref currentObject))
                {
                    MeteorRoller roller = (MeteorRoller)currentObject;
                    if (roller.colliderWall == null && roller.colliderGround == colliderPlatform)
                        roller.position.x += moveSpeed * FPStage.deltaTime;
                }
            }

            //Show on screen
            if((moveSpeed > 0 && position.x > triggerShowX && position.x < triggerHideX) || (moveSpeed < 0 && position.x < triggerShowX && position.x > triggerHideX))
                position.y = start.y;
            else if ((moveSpeed > 0 && position.x > triggerHideX) || (moveSpeed < 0 && position.x < triggerHideX))
                position.y = 999;

            //Trigger respawn
            if ((moveSpeed > 0 && position.x > start.x + distanceToTravel) || (moveSpeed < 0 && position.x < start.x + distanceToTravel))
            {
                position.x = -999;
                position.y = 999;

                active = false;
            }
        }
    }
}
