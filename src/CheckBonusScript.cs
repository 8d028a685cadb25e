/*
 * Keeps one persistent object tracking a timed bonus in ObscuredPrefs: the flags device_bonus_7
 * and device_bonus_30 and a server time under device_time. Active_bonus fetches the server time,
 * saves it with the period's flag and turns the static bonus and its UI on. At Start, an active
 * bonus makes Check_time fetch the time again and clear each flag whose elapsed difference passes
 * its threshold.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

public class CheckBonusScript : MonoBehaviour {
  private static bool exist;

  private ObscuredDouble startTime;

  public static ObscuredBool bonus;

  public GameObject bonus_ui;

  private ObscuredBool bonus_7;
  private ObscuredBool bonus_30;

  private void Awake() {
    // The static flag keeps the first instance across scene loads and destroys later copies.
    if (!exist) {
      exist = true;
      DontDestroyOnLoad(gameObject);
    } else {
      Destroy(gameObject);
    }

    bonus_7 = ObscuredPrefs.GetBool("device_bonus_7", false);
    bonus_30 = ObscuredPrefs.GetBool("device_bonus_30", false);

    if (bonus_7 || bonus_30) {
      bonus = true;
      bonus_ui.SetActive(true);
    }

    startTime = ObscuredPrefs.GetDouble("device_time", 0);
  }

  private void Start() {
    if (bonus) {
      Check_timeleft();
    }
  }

  public void Active_bonus(string period, string productid) {
    WWW www = new WWW(
        "http://gameserver.example/action.php?action=get_time");

    StartCoroutine(Active_time(www, period));
  }

  IEnumerator Active_time(WWW w, string period) {
    yield return w;
    double re;
    // A failed parse leaves re at 0, which is then stored as the start time.
    double.TryParse(w.text, out re);

    Debug.Log("TIME : " + re);

    // Only periods "7" and "30" produce keys that Awake reads back.
    ObscuredPrefs.SetBool("device_bonus_" + period, true);
    ObscuredPrefs.SetDouble("device_time", re);

    bonus = true;
    bonus_ui.SetActive(true);
  }

  private void Check_timeleft() {
    WWW www = new WWW(
        "http://gameserver.example/action.php?action=get_time");

    StartCoroutine(Check_time(www));
  }

  IEnumerator Check_time(WWW w) {
    yield return w;
    double re;
    double.TryParse(w.text, out re);

    if (bonus_7) {
      // Elapsed = server time − stored start; e.g. start 1000 and now 605900 give 604900 > 604800,
      // so the 7 bonus is cleared.
      if ((re - startTime) > 604800) {
        Debug.Log("time_left 7 : " + (re - startTime));
        ObscuredPrefs.SetBool("device_bonus_" + 7, false);
        bonus = false;
        bonus_ui.SetActive(false);
      }
    }

    if (bonus_30) {
      if ((re - startTime) > 2592000) {
        Debug.Log("time_left 30 : " + (re - startTime));
        ObscuredPrefs.SetBool("device_bonus_" + 30, false);
        bonus = false;
        bonus_ui.SetActive(false);
      }
    }
  }

  // Update is called once per frame
  private void Update() {}
}
