/*
 * Jitters myCamera around its starting local position while the static shake value is positive;
 * any code can start a shake by setting CameraShakeScript.shake.
 */
using UnityEngine;

public class CameraShakeScript : MonoBehaviour {
  public Camera myCamera;
  private Vector3 defaultPos;

  public static float decreaseFactor = 5f;
  public static float shake;

  public float shakeAmount = 0.7f;
  public float shake_copy;

  private void Awake() { defaultPos = transform.localPosition; }

  private void Start() {}

  // Update is called once per frame
  private void Update() {
    // shake_copy only mirrors the static value into a per-instance field.
    shake_copy = shake;

    if (shake > 0) {
      myCamera.transform.localPosition =
          defaultPos + Random.insideUnitSphere * shakeAmount;

      // Drains at decreaseFactor per second, so a shake of 1 with factor 5 lasts about 0.2
      // seconds.
      shake -= Time.deltaTime * decreaseFactor;
    } else {
      myCamera.transform.localPosition = defaultPos;
      shake = 0f;
    }
  }
}
