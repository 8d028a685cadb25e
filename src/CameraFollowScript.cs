/*
 * Makes the camera trail the player: x and y are eased with SmoothDamp, y aiming yOffset above the
 * player, while z is set straight to the player's z plus zOffset.
 */
using UnityEngine;

public class CameraFollowScript : MonoBehaviour {
  public Transform player;

  private Transform myTransform;

  private float yVelocity;
  private float xVelocity;
  public float smoothTime = 0.3f;
  public float zOffset = -17.5f;
  public float yOffset = 4.36f;

  private void Awake() {}

  // Use this for initialization
  private void Start() { myTransform = transform; }

  // Update is called once per frame
  private void Update() {}

  private void LateUpdate() {
    // Nothing moves while player is unassigned; running in LateUpdate reads the player's position
    // after this frame's Update calls.
    if (player) {
      float newPosition_y =
          Mathf.SmoothDamp(transform.position.y, player.position.y + yOffset,
                           ref yVelocity, smoothTime);

      float newPosition_x = Mathf.SmoothDamp(
          transform.position.x, player.position.x, ref xVelocity, smoothTime);

      transform.position =
          new Vector3(newPosition_x, newPosition_y, player.position.z + zOffset);
    }
  }
}
