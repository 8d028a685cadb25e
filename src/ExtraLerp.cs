/*
 * Smooths copies of a Photon object that this client does not own. The owner writes local position
 * and rotation to the stream. Receivers store the latest values and estimate a velocity from the
 * change since the previous packet. Update then eases toward the received position plus one frame
 * of that velocity, and turns toward the received rotation.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class ExtraLerp : Photon.MonoBehaviour {
  private Vector3 latestCorrectPos = Vector3.zero;
  private Vector3 lastMovement = Vector3.zero;

  public float speedLerp = 27f;
  public float speedRotation = 27f;

  public float reduceExtra = 2f;

  public bool teleport;

  public bool syncPosition;
  public bool syncRotation;

  private Quaternion latestCorrectRot;

  private float lastTime;

  private Vector3 lerp;

  public void Awake() {
    if (photonView.isMine) {
      // Disabling stops Update on the owner, so its own movement is never pulled toward received
      // values.
      enabled = false;
    }

    latestCorrectPos = transform.position;
  }

  public void OnPhotonSerializeView(PhotonStream stream,
                                    PhotonMessageInfo info) {
    if (stream.isWriting) {
      Vector3 pos = transform.localPosition;
      Quaternion new_rotation = transform.localRotation;

      // Position then rotation; the reading branch must read them in the same order.
      stream.Serialize(ref pos);
      stream.Serialize(ref new_rotation);
    } else {
      Vector3 pos = Vector3.zero;
      Quaternion new_rotation = Quaternion.identity;

      stream.Serialize(ref pos);
      stream.Serialize(ref new_rotation);

      // Velocity = change / time between packets, e.g. 0.5 units in 0.1 s gives 5 units/s;
      // lastTime starts at 0, so the first packet divides by Time.time.
      lastMovement = (pos - latestCorrectPos) / (Time.time - lastTime);

      lastTime = Time.time;

      latestCorrectPos = pos;
      latestCorrectRot = new_rotation;
    }
  }

  public void Update() {
    if (syncPosition) {
      UpdatePosition();
    }

    if (syncRotation) {
      UpdateNetworkedRotation();
    }
  }

  private void UpdatePosition() {
    // The target is always one frame ahead of the last received position; it does not accumulate
    // over frames.
    lerp = latestCorrectPos + (lastMovement * Time.deltaTime);

    // Non-finite targets, such as from two packets in the same frame dividing by zero, are skipped
    // and the position is left unchanged.
    if (!float.IsNaN(lerp.x) && !float.IsNaN(lerp.y) && !float.IsNaN(lerp.z) &&
        !float.IsInfinity(lerp.x) && !float.IsInfinity(lerp.y) &&
        !float.IsInfinity(lerp.z)) {
      if (teleport) {
        // With teleport on, a gap over 4 units jumps straight to the target before the Lerp.
        if ((transform.localPosition - latestCorrectPos).magnitude > 4) {
          Debug.Log("teleport");
          transform.localPosition = lerp;
        }
      }

      // t = speedLerp × deltaTime; at 27 and 60 fps this covers about 0.45 of the gap per frame.
      transform.localPosition = Vector3.Lerp(
          transform.localPosition, lerp, speedLerp * Time.deltaTime);
    }
  }

  private void UpdateNetworkedRotation() {
    // Turns at most speedRotation degrees per second toward the received rotation.
    transform.localRotation = Quaternion.RotateTowards(
        transform.localRotation, latestCorrectRot, speedRotation * Time.deltaTime);
  }
}
