/*
 * Shows and edits a cube character's look: which face and hair child objects are active, plus
 * cube, hair and sourcil materials. DefineCube loads saved indices from PlayerPrefs, or
 * BotGeneratorScript values for bots, when a pseudo is stored. Previous/Next methods step an index
 * with wrap-around and reapply colours, and SaveCube writes the indices back. Hair and face
 * children are found as "Hairs/<index>" and "Faces/<index>", so their names must match array
 * positions.
 */
using UnityEngine;

public class CharacterCustomizeScript : MonoBehaviour {
  public GameObject[] faces;

  public GameObject[] hair;
  public Material[] cubeColor;
  public Material[] hairColor;

  public MeshRenderer cubeMeshRenderer;

  public PlayerController playerController;

  private int pos_faces;
  private int pos_hair;
  private int pos_hair_color;
  private int pos_cube_color;

  private bool hideHair;

  /// <summary>
  /// Awake may run before playerController shows a bot, so Start runs DefineCube again for bots.
  /// </summary>
  private void Awake() { DefineCube(); }

  // Use this for initialization
  private void Start() {
    if (playerController && playerController.bot) {
      DefineCube();
    }
  }

  // Update is called once per frame
  private void Update() {}

  private void DefineCube() {
    cubeMeshRenderer =
        transform.Find("mainCube").GetComponent<MeshRenderer>();

    // Without a saved pseudo, nothing is loaded: indices stay 0 and objects are left as they are.
    if (PlayerPrefs.GetString("pseudo", string.Empty) != string.Empty) {
      pos_faces = PlayerPrefs.GetInt("pos_faces", 0);
      pos_hair = PlayerPrefs.GetInt("pos_hair_n", 0);
      pos_hair_color = PlayerPrefs.GetInt("pos_hair_color", 0);
      pos_cube_color = PlayerPrefs.GetInt("pos_cube_color", 0);

      // Clear hides the objects at the just-loaded saved indices before the bot's values replace
      // them.
      if (playerController && playerController.bot) {
        Clear();

        pos_faces = BotGeneratorScript.face;
        pos_hair = BotGeneratorScript.hair;
        pos_hair_color = BotGeneratorScript.hair_color;
        pos_cube_color = BotGeneratorScript.cube_color;
      }

      // The index 0 face and hair are hidden before the chosen ones are shown; an index of 0
      // simply shows them again.
      faces[0].SetActive(false);
      hair[0].SetActive(false);

      faces[pos_faces].SetActive(true);

      // After Hide_hair the hair index is still tracked, but no hair object is shown.
      if (!hideHair) {
        hair[pos_hair].SetActive(true);
      }

      cubeMeshRenderer.material = cubeColor[pos_cube_color];

      HairColor();
    }
  }

  public void Clear() {
    faces[pos_faces].SetActive(false);
    hair[pos_hair].SetActive(false);
  }

  /// <summary>
  /// Also sets a flag that stops later DefineCube and SkinPlayer calls from showing hair.
  /// </summary>
  public void Hide_hair() {
    hideHair = true;
    foreach (GameObject go in hair) {
      if (go && go.activeInHierarchy) {
        go.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Uses the given indices without touching the pos_ fields, so Next/Previous still step from the
  /// stored values.
  /// </summary>
  public void SkinPlayer(int f, int h, int hc, int cc) {
    faces[f].SetActive(true);

    if (!hideHair) {
      hair[h].SetActive(true);
    }

    cubeMeshRenderer.material = cubeColor[cc];

    // Every descendant named hair under Hairs/<h>, and every sourcil under Faces/<f>, gets the
    // same hair colour.
    Transform[] children = transform.Find("Hairs/" + h)
                               .GetComponentsInChildren<Transform>();

    foreach (Transform child in children) {
      if (child.name == "hair") {
        child.GetComponent<MeshRenderer>().material = hairColor[hc];
      }
    }

    children = transform.Find("Faces/" + f).GetComponentsInChildren<Transform>();

    foreach (Transform child in children) {
      if (child.name == "sourcil") {
        child.GetComponent<MeshRenderer>().material = hairColor[hc];
      }
    }
  }

  public void CubeColorPrevious() {
    pos_cube_color--;

    // Wraps around: previous from 0 goes to the last material, e.g. index 5 with six materials.
    if (pos_cube_color < 0) {
      pos_cube_color = cubeColor.Length - 1;
    }

    cubeMeshRenderer.material = cubeColor[pos_cube_color];
  }

  public void CubeColorNext() {
    pos_cube_color++;

    if (pos_cube_color >= cubeColor.Length) {
      pos_cube_color = 0;
    }

    cubeMeshRenderer.material = cubeColor[pos_cube_color];
  }

  public void HairColorPrevious() {
    pos_hair_color--;

    if (pos_hair_color < 0) {
      pos_hair_color = hairColor.Length - 1;
    }

    HairColor();
  }

  public void HairColorNext() {
    pos_hair_color++;

    if (pos_hair_color >= hairColor.Length) {
      pos_hair_color = 0;
    }

    HairColor();
  }

  /// <summary>
  /// Recolours the currently selected hair and face; the hair and face steppers call this because
  /// the newly shown object needs the current colour.
  /// </summary>
  private void HairColor() {
    Transform[] children = transform.Find("Hairs/" + pos_hair)
                               .GetComponentsInChildren<Transform>();

    foreach (Transform child in children) {
      if (child.name == "hair") {
        child.GetComponent<MeshRenderer>().material =
            hairColor[pos_hair_color];
      }
    }

    children = transform.Find("Faces/" + pos_faces).GetComponentsInChildren<Transform>();

    foreach (Transform child in children) {
      if (child.name == "sourcil") {
        child.GetComponent<MeshRenderer>().material =
            hairColor[pos_hair_color];
      }
    }
  }

  public void HairPrevious() {
    pos_hair = NextValue(pos_hair, hair, true);

    HairColor();
  }

  public void HairNext() {
    pos_hair = NextValue(pos_hair, hair, false);

    HairColor();
  }

  public void FacePrevious() {
    pos_faces = NextValue(pos_faces, faces, true);

    HairColor();
  }

  public void FaceNext() {
    pos_faces = NextValue(pos_faces, faces, false);

    HairColor();
  }

  /// <summary>
  /// Hides the current object, steps one index with wrap-around (previous from 0 gives Length − 1,
  /// next from the last gives 0), shows the new one and returns its index.
  /// </summary>
  private int NextValue(int pos, GameObject[] goAll, bool previous) {
    goAll[pos].SetActive(false);

    if (previous) {
      pos--;
    } else {
      pos++;
    }

    if (pos < 0) {
      pos = goAll.Length - 1;
    }

    if (pos >= goAll.Length) {
      pos = 0;
    }

    goAll[pos].SetActive(true);

    return pos;
  }

  /// <summary>
  /// Writes under the same keys DefineCube reads, including pos_hair_n for the hair index.
  /// </summary>
  public void SaveCube() {
    PlayerPrefs.SetInt("pos_faces", pos_faces);
    PlayerPrefs.SetInt("pos_hair_n", pos_hair);
    PlayerPrefs.SetInt("pos_hair_color", pos_hair_color);
    PlayerPrefs.SetInt("pos_cube_color", pos_cube_color);
    Debug.Log("SAVE " + pos_faces + "/" + pos_hair + "/" + pos_hair_color + "/" + pos_cube_color);
  }
}
