/*
 * Slides the camera's local position each frame toward the VectorPosition entry picked by
 * curr_position, so switching menus only needs that field set.
 */
using UnityEngine;

public class CameraMenuScript : MonoBehaviour {
  public Vector3[] VectorPosition;

  public enum position {
    wait,
    menu,
    create,
    lobby,
    game_stats,
    buy_chest,
    open_chest
  };

  public position curr_position;

  public float speedLerp = 25f;

  public float offset = 0.1f;

  void Awake() {}

  void Start() {}

  // Update is called once per frame
  void Update() {
    // wait moves nothing; create and lobby share index 1, buy_chest uses 4 and open_chest 3, so
    // VectorPosition needs at least five entries.
    if (curr_position == position.menu) {
      MoveTo(VectorPosition[0]);
    } else if (curr_position == position.create) {
      MoveTo(VectorPosition[1]);
    } else if (curr_position == position.lobby) {
      MoveTo(VectorPosition[1]);
    } else if (curr_position == position.game_stats) {
      MoveTo(VectorPosition[2]);
    } else if (curr_position == position.buy_chest) {
      MoveTo(VectorPosition[4]);
    } else if (curr_position == position.open_chest) {
      MoveTo(VectorPosition[3]);
    }
  }

  public void MoveTo(Vector3 target) {
    // Within 0.1 units the position snaps to the target.
    if ((transform.localPosition - target).magnitude < 0.1f) {
      transform.localPosition = target;
    }

    // t = deltaTime × speedLerp; at 60 fps and 25 that covers about 0.42 of the remaining distance
    // per frame.
    transform.localPosition = Vector3.Lerp(
        transform.localPosition, target, Time.deltaTime * speedLerp);
  }
}
