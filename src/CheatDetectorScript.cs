/*
 * Starts the speed hack detector on Awake; when it fires, an analytics event is logged if a
 * reference is available, and the application quits.
 */
using CodeStage.AntiCheat.Detectors;
using UnityEngine;
using UnityEngine.Events;

public class CheatDetectorScript : MonoBehaviour {
  public GoogleAnalyticsV3 googleAnalytics;

  private void Awake() {
    SpeedHackDetector.StartDetection(OnSpeedHackDetected);

    // The reference is only replaced when a GAv3 object exists; the callback skips logging while
    // it is null.
    if (GameObject.Find("GAv3")) {
      googleAnalytics =
          GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();
    }
  }

  // Use this for initialization
  private void Start() {}

  // Update is called once per frame
  private void Update() {}

  private void OnSpeedHackDetected() {
    if (googleAnalytics)
      googleAnalytics.LogEvent("Cheat", "Speed hack", string.Empty, 1);

    Debug.Log("Gotcha!");
    Application.Quit();
  }
}
