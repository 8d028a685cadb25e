/*
 * A networked supply box whose owner pushes it upward each physics step by speed and turns its own
 * trigger and collision events into RPCs (Player_took, Cut_parachute, Idle) sent to all clients,
 * so every copy updates curr_state and visuals together. Pickup and Explode hide the visuals, play
 * particles and schedule DestroyBox after 3 seconds, which only the owner carries out. On Explode
 * the owner finds players in a sphere, sends them GoDie and credits the player found by
 * DefinePlayer with ArrowScore, so allPlayersController must be filled beforehand.
 */
using UnityEngine;

public class BoxScript : Photon.MonoBehaviour {
  private PlayerController playerController;

  public PlayerController[] allPlayersController;

  public float speed;

  private int playerID;

  private enum state { fall, idle, cut, took };

  private Rigidbody myRigidbody;

  private Animator animator;

  private state curr_state;

  public GameObject[] visu;

  public ParticleSystem pickUpParticles;
  public ParticleSystem explodeParticles;

  public AudioClip clip_explode;

  private void Awake() {
    animator = GetComponent<Animator>();
    myRigidbody = GetComponent<Rigidbody>();

    // Copies owned by other clients get no local gravity or physics, so the box is only simulated
    // on its owner.
    if (!photonView.isMine) {
      myRigidbody.isKinematic = true;
      myRigidbody.useGravity = false;
    }
  }

  // Use this for initialization
  private void Start() {}

  private void FixedUpdate() {
    if (photonView.isMine) {
      // The force acts only on the owner; Cut_parachute raises speed to 25, which changes this
      // force from then on.
      myRigidbody.AddForce(Vector3.up * speed);
    }
  }

  private void OnTriggerEnter(Collider collider) {
    if (photonView.isMine) {
      // The took check blocks a second pickup while the 3-second destroy delay runs; the int
      // Random.Range excludes its upper bound, so the buff is 0, 1 or 2.
      if (collider.tag == "Player" && curr_state != state.took) {
        photonView.RPC("Player_took", PhotonTargets.All);

        int buff = Random.Range(0, 3);
        collider.GetComponent<PlayerController>().ReceiveBuff(buff);
      }

      // An arrow cuts the parachute only while the box is still falling.
      if (collider.tag == "Arrow" && curr_state == state.fall) {
        photonView.RPC("Cut_parachute", PhotonTargets.All);
      }
    }
  }

  private void OnCollisionEnter(Collision collision) {
    if (photonView.isMine) {
      // Touching layer 10 while falling switches every copy to idle.
      if (collision.gameObject.layer == 10 && curr_state == state.fall) {
        photonView.RPC("Idle", PhotonTargets.All);
      }
    }
  }

  #region RPC

  [PunRPC]
  private void Idle() {
    curr_state = state.idle;
    animator.CrossFade("hide_parachute", 0.3f);
  }

  [PunRPC]
  private void Player_took() {
    curr_state = state.took;

    GetComponent<Rigidbody>().isKinematic = true;
    Hide();
    pickUpParticles.Play();
    // The delay lets the pickup particles play; on clients other than the owner DestroyBox does
    // nothing.
    Invoke("DestroyBox", 3);
  }

  [PunRPC]
  private void Explode(int playerID) {
    curr_state = state.took;

    GetComponent<Rigidbody>().isKinematic = true;
    Hide();
    explodeParticles.Play();

    AudioSource.PlayClipAtPoint(clip_explode, Vector3.zero, 0.5f);

    Invoke("DestroyBox", 3);

    // Only the owner checks the area, so GoDie and score RPCs are sent once.
    if (photonView.isMine) {
      CheckPlayerAround(playerID);
    }
  }

  #endregion

  #region Explode

  public void DefineAllPlayers(PlayerController[] all) {
    allPlayersController = all;
  }

  public void DefinePlayer(int playerID) {
    // Null entries are skipped; if several players match, the last one wins, and if none match,
    // playerController keeps its earlier value.
    foreach (PlayerController player in allPlayersController) {
      if (player && player.GetID() == playerID) {
        playerController = player;
      }
    }
  }

  private void CheckPlayerAround(int playerID) {
    // Searches a radius of 2.1 (1.5 + 0.6) around the box, counting only colliders on layer 12.
    Collider[] cols =
        Physics.OverlapSphere(transform.position, 1.5f + 0.6f, 1 << 12);

    int i = 0;
    DefinePlayer(playerID);

    for (; i < cols.Length; i++) {
      if (cols[i].transform.tag == "Player") {
        cols[i].transform.GetComponent<PhotonView>().RPC("GoDie",
                                                         PhotonTargets.All);

        int id =
            cols[i].transform.GetComponent<PlayerController>().GetID();

        // Each player hit sends one buffered ArrowScore to the chosen player, carrying the hit
        // player's ID.
        if (playerController) {
          playerController.photonView.RPC(
              "ArrowScore", PhotonTargets.AllBuffered, id);
        }
      }
    }
  }

  #endregion

  #region RPC

  [PunRPC]
  private void Cut_parachute() {
    // Repeated cut RPCs are no-ops once the state is cut.
    if (curr_state != state.cut) {
      Debug.Log("box - Cut_parachute");
      curr_state = state.cut;

      animator.CrossFade("cut_parachute", 0.3f);

      speed = 25;
    }
  }

  [PunRPC]
  private void Hide() {
    foreach (GameObject visu_go in visu) {
      visu_go.SetActive(false);
    }
  }

  #endregion

  private void DestroyBox() {
    if (photonView.isMine) {
      PhotonNetwork.Destroy(gameObject);
    }
  }
}
