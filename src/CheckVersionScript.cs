/*
 * Fetches the latest version number from the game server at start and shows panel_version when
 * GameSettingsScript.game_version is lower; Update_the_game opens the store link.
 */
using System.Collections;
using UnityEngine;

public class CheckVersionScript : MonoBehaviour {
  public GameObject panel_version;

  private void Start() {
    WWW www = new WWW(
        "http://gameserver.example/action.php?action=get_version");

    StartCoroutine(Check_version(www));
  }

  IEnumerator Check_version(WWW w) {
    yield return w;
    float re;
    // An unparsable reply leaves re at 0, so the panel stays hidden for any non-negative local
    // version.
    float.TryParse(w.text, out re);

    if (GameSettingsScript.game_version < re) {
      panel_version.SetActive(true);
    } else {
      Debug.Log(GameSettingsScript.game_version + " Same version.");
    }
  }

  // Update is called once per frame
  private void Update() {}

  public void Update_the_game() {
    Application.OpenURL(GameSettingsScript.google_play_link);
  }
}
