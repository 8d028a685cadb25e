using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

/// <summary>
/// The cube of a player or of the bot. The spawners enable it on the owner's copy only, where the
/// joystick events (the touch joysticks' or BotScript's) move, jump, aim and shoot. Deaths, scores
/// and buffs come as RPCs to every copy.
/// </summary>
public class PlayerController : Photon.MonoBehaviour
{
    public bool bot;
    public int countArrowBot;

    public float speed = 6f;
    public float jumpForce = 350f;
    public float respawnDelay = 2f;

    public GameObject body;
    public GameObject shield_go;
    public GameObject marker;

    private Rigidbody myRigidbody;
    private Collider myCollider;
    private Vector3 spawnPoint;

    private float move_x;
    private Vector3 aim;
    private bool loading;
    private float startLoad;
    private bool stop;
    private bool dead;

    private bool shield;
    private bool doubleSize;
    private bool fire;

    private string side = "right";

    void Awake()
    {
        myRigidbody = GetComponent<Rigidbody>();
        myCollider = GetComponent<Collider>();
        spawnPoint = transform.position;

        // Every cube of the match is framed by the level camera.
        GameObject cam = GameObject.Find("Main Camera");
        if (cam && cam.GetComponent<SmoothCameraScript>())
        {
            cam.GetComponent<SmoothCameraScript>().addPlayer(transform);
        }
    }

    void Start()
    {
        // Runs on the owner's copy only, once the spawner enabled it.
        if (bot)
        {
            GetComponent<BotScript>().enabled = true;
        }
        else
        {
            GameObject cam = GameObject.Find("Main Camera");
            if (cam && cam.GetComponent<CameraFollowScript>())
            {
                cam.GetComponent<CameraFollowScript>().player = transform;
            }
        }
    }

    void FixedUpdate()
    {
        if (!stop && !dead)
        {
            transform.position += new Vector3(move_x * speed * Time.deltaTime, 0, 0);
        }
    }

    public int GetID()
    {
        if (bot)
        {
            return 9;
        }
        return photonView.ownerId;
    }

    /// <summary>
    /// x moves sideways, y pointing up jumps; the cube faces the way it moves.
    /// </summary>
    public void On_JoystickMove(Vector2 move)
    {
        if (stop || dead)
        {
            return;
        }

        move_x = move.x;

        if (move.y > 0.5f)
        {
            myRigidbody.AddForce(Vector3.up * jumpForce);
        }

        if (move.x > 0 && side != "right")
        {
            photonView.RPC("RotateBody", PhotonTargets.All, "right");
        }
        else if (move.x < 0 && side != "left")
        {
            photonView.RPC("RotateBody", PhotonTargets.All, "left");
        }
    }

    /// <summary>
    /// Aims, and starts loading; the load time grows while the fire joystick is held.
    /// </summary>
    public void On_JoystickFire(Vector2 direction)
    {
        if (stop || dead)
        {
            return;
        }

        aim = new Vector3(direction.x, direction.y, 0).normalized;

        if (!loading)
        {
            loading = true;
            startLoad = Time.time;
        }
    }

    /// <summary>
    /// Shoots the loaded projectile, with the next-arrow buffs and the weapon's accuracy.
    /// </summary>
    public void On_JoystickFireEnd()
    {
        if (!loading || stop || dead)
        {
            return;
        }
        loading = false;

        string projectile = "Arrow";
        int accuracy = 0;
        if (bot)
        {
            projectile = BotGeneratorScript.projectiles;
        }
        else
        {
            accuracy = ObscuredPrefs.GetInt("level_" + ObscuredPrefs.GetInt("weapon_pos", -1), 0);
        }

        GameObject go = PhotonNetwork.Instantiate(projectile, transform.position + aim, Quaternion.identity, 0);
        Arrow arrow = go.GetComponent<Arrow>();
        arrow.myPlayer = this;
        arrow.timeLoad = Time.time - startLoad;
        arrow.doubleSize = doubleSize;
        arrow.Launch(aim, fire, accuracy);

        doubleSize = false;
        fire = false;
    }

    public void Stop_player_move()
    {
        stop = true;
        loading = false;
        move_x = 0;
    }

    /// <summary>
    /// Called where the box is owned; the buff reaches every copy of this cube, its owner's too.
    /// 0 shield, 1 double-size next arrow, 2 fire next arrow.
    /// </summary>
    public void ReceiveBuff(int buff)
    {
        photonView.RPC("Buff", PhotonTargets.All, buff);
    }

    public bool getShield()
    {
        return shield;
    }

    [PunRPC]
    void Buff(int buff)
    {
        if (buff == 0)
        {
            shield = true;
            shield_go.SetActive(true);
        }
        else if (buff == 1)
        {
            doubleSize = true;
        }
        else if (buff == 2)
        {
            fire = true;
        }
    }

    /// <summary>
    /// A shield takes the hit and drops; else the cube dies, and comes back at its spawn point
    /// unless the match is over.
    /// </summary>
    [PunRPC]
    void GoDie()
    {
        if (dead)
        {
            return;
        }

        if (shield)
        {
            shield = false;
            shield_go.SetActive(false);
            return;
        }

        dead = true;
        loading = false;
        move_x = 0;
        body.SetActive(false);
        myCollider.enabled = false;

        if (photonView.isMine)
        {
            CameraShakeScript.shake = 0.5f;
        }

        StartCoroutine(Respawn());
    }

    IEnumerator Respawn()
    {
        yield return new WaitForSeconds(respawnDelay);

        if (!ScoreScript.over)
        {
            transform.position = spawnPoint;
            myRigidbody.velocity = Vector3.zero;
            body.SetActive(true);
            myCollider.enabled = true;
            dead = false;
        }
    }

    /// <summary>
    /// Sent to the shooter's cube: a kill scores the shooter, killing itself costs a point.
    /// </summary>
    [PunRPC]
    void ArrowScore(int death_id)
    {
        GameObject score = GameObject.Find("score");
        if (score)
        {
            if (death_id == GetID())
            {
                score.GetComponent<ScoreScript>().Player_decrease(GetID() + string.Empty);
            }
            else
            {
                score.GetComponent<ScoreScript>().Player_score(GetID() + string.Empty);
            }
        }

        if (bot && death_id != GetID())
        {
            countArrowBot++;
        }
    }

    [PunRPC]
    void ReceiveSmashCube()
    {
        GameObject score = GameObject.Find("score");
        if (score)
        {
            score.GetComponent<ScoreScript>().Player_score(GetID() + string.Empty);
        }
    }

    /// <summary>
    /// Marks the local player's own cube apart from the others.
    /// </summary>
    [PunRPC]
    void changeColor()
    {
        marker.SetActive(photonView.isMine && !bot);
    }

    [PunRPC]
    void RotateBody(string side)
    {
        this.side = side;
        if (side == "right")
        {
            transform.rotation = Quaternion.Euler(0, 90, 0);
        }
        else
        {
            transform.rotation = Quaternion.Euler(0, -90, 0);
        }
    }
}
