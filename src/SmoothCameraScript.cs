/*
 * Follows the players with a smoothed camera once at least two have been added through addPlayer.
 * Each physics step, DefineTarget averages the present players' positions to get the height.
 * DefineTargetNew finds the horizontal middle between the outermost players. SmoothDamp then moves
 * the camera toward these points while keeping z and clamping y. Destroyed players drop out of
 * both calculations.
 */
using UnityEngine;

public class SmoothCameraScript : MonoBehaviour
{
    /// <summary>
    /// target supplies y and target2 supplies x; while target is zero the camera does not move.
    /// </summary>
    public Vector3 target;
    public Vector3 target2;

    public float smoothTime = 0.3F;
    /// <summary>
    /// Velocities that must carry over between SmoothDamp calls for the damping to work.
    /// </summary>
    private float xVelocity = 0.0F;
    private float yVelocity = 0.0F;
    private float newPosition_x;
    private float newPosition_y;
    private float newPosition_z;
    public float y_offset = 0;
    public Transform[] all_players;
    /// <summary>
    /// Players added so far, which is also the next free slot; all_players must have room for every
    /// addPlayer call.
    /// </summary>
    private int pos_player = 0;

    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
    }

    void Update()
    {
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // With fewer than two players the targets keep their current values, so the camera waits
        // for a second player.
        if (pos_player >= 2)
        {
            DefineTarget();
            DefineTargetNew();
        }

        if (target != Vector3.zero)
        {
            newPosition_x = Mathf.SmoothDamp(transform.position.x, target2.x, ref xVelocity, smoothTime);
            newPosition_y = Mathf.SmoothDamp(transform.position.y, target.y + y_offset, ref yVelocity, smoothTime);
            newPosition_z = transform.position.z;

            // Clamped after smoothing, so y stays between -2.1 and 3.7.
            if (newPosition_y < -2.1f)
                newPosition_y = -2.1f;

            if (newPosition_y > 3.7f)
                newPosition_y = 3.7f;

            transform.position = new Vector3(newPosition_x, newPosition_y, newPosition_z);
        }
    }

    void DefineTarget()
    {
        Vector3 allPos = new Vector3();
        int present = 0;
        // Unity's destroyed-object check makes a removed player count as absent.
        if (pos_player >= 1 && all_players[0]) { allPos += all_players[0].position; present++; }
        if (pos_player >= 2 && all_players[1]) { allPos += all_players[1].position; present++; }
        if (pos_player >= 3 && all_players[2]) { allPos += all_players[2].position; present++; }
        if (pos_player >= 4 && all_players[3]) { allPos += all_players[3].position; present++; }

        // The average of the players still present. Example: players at y 2 and 4 give 3; with
        // none left the target is zero, so the camera stays still.
        target = present > 0 ? allPos / present : Vector3.zero;
    }

    void DefineTargetNew()
    {
        float middle = 0;
        // With a lone survivor, target2 is that player's position; if both players are gone,
        // target2 keeps its last value. Example: player 0 at x 2 and player 1 at x 6 give a middle
        // of 2 and a target2.x of 4.
        if (pos_player == 2)
        {
            if (all_players[0] && all_players[1])
            {
                // Half the x distance, used as an x offset from player 0. Players at x -4 and 4
                // give 0.
                middle = Mathf.Abs(all_players[0].position.x - all_players[1].position.x)/2;
                if (all_players[0].position.x < all_players[1].position.x)
                {
                    target2 = new Vector3(all_players[0].position.x + middle,target.y, target.z);
                }
                else
                {
                    target2 = new Vector3(all_players[0].position.x - middle, target.y, target.z);
                }
            }
            else if (!all_players[0] && all_players[1])
            {
                target2 = all_players[1].position;
            }
            else if (!all_players[1] && all_players[0])
            {
                target2 = all_players[0].position;
            }
        }
        else
        {
            // Slots 0 to 2 are tested without checking pos_player, and slot 3 only when four
            // players were added. Example: x -3, 1 and 5 give a middle of 4 and a target2.x of 1.
            float[] posX;
            int count = 0;
            if (all_players[0])
            {
                count++;
            }

            if (all_players[1])
            {
                count++;
            }

            if (all_players[2])
            {
                count++;
            }

            if (pos_player >= 4 && all_players[3])
            {
                count++;
            }

            posX = new float[count];
            count = 0;
            if (all_players[0])
            {
                posX[count] = all_players[0].position.x;
                count++;
            }

            if (all_players[1])
            {
                posX[count] = all_players[1].position.x;
                count++;
            }

            if (all_players[2])
            {
                posX[count] = all_players[2].position.x;
                count++;
            }

            if (pos_player >= 4 && all_players[3])
            {                
                posX[count] = all_players[3].position.x;
                count++;
            }

            float myMin = 0;
            float myMax = 0;

            myMin = Mathf.Min(posX);
            myMax = Mathf.Max(posX);

            middle = (myMax - myMin)/2;
            target2 = new Vector3(myMin + middle, target.y, target.z);
        }
    }


    public void addPlayer(Transform transform)
    {
        // Stores the player in the next slot and then advances the count.
        all_players[pos_player++] = transform;
    }
}
