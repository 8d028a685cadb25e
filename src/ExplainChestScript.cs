/*
 * Fills the chest explanation texts from LanguageScript strings 12, 13 and 14 at Awake and toggles
 * the panel all; hiding it stores OpenAutoExplainChest = 1 in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExplainChestScript : MonoBehaviour {
  public Text first_description;
  public Text second_description;
  public Text third_description;

  public Text[] legendary_description;

  public GameObject all;

  private void Awake() {
    // The first, second and third chests list one, two and three lines with the range +1-10, each
    // adding the next string.
    first_description.text = "+1-10 " + LanguageScript.get_string(12);
    second_description.text = "+1-10 " + LanguageScript.get_string(12) +
                               "\n+1-10 " + LanguageScript.get_string(13);
    third_description.text = "+1-10 " + LanguageScript.get_string(12) +
                              "\n+1-10 " + LanguageScript.get_string(13) +
                              "\n+1-10 " + LanguageScript.get_string(14);

    // All three legendary texts get the same three lines with the range +5-10, so
    // legendary_description needs at least three entries.
    legendary_description[0].text = "+5-10 " +
                                    LanguageScript.get_string(12)
                                    + "\n+5-10 " + LanguageScript.get_string(13)
                                    + "\n+5-10 " + LanguageScript.get_string(14);
    legendary_description[1].text = "+5-10 " + LanguageScript.get_string(12) +
                                    "\n+5-10 " + LanguageScript.get_string(13) +
                                    "\n+5-10 " + LanguageScript.get_string(14);
    legendary_description[2].text =
        "+5-10 " + LanguageScript.get_string(12) +
        "\n+5-10 " + LanguageScript.get_string(13) + "\n+5-10 " +
        LanguageScript.get_string(14);
  }

  public void Show() { all.SetActive(true); }

  public void Hide() {
    all.SetActive(false);
    // The flag is written every time the panel is hidden.
    PlayerPrefs.SetInt("OpenAutoExplainChest", 1);
  }

  // Use this for initialization
  private void Start() {}

  // Update is called once per frame
  private void Update() {}
}
