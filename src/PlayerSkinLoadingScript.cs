using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's card on the loading screen: name, level and star level, and a cube wearing the
/// player's look, helmet, torso and weapon.
/// </summary>
public class PlayerSkinLoadingScript : MonoBehaviour
{
    public Text text_name;
    public Text text_level;
    public Text text_star;

    public CharacterCustomizeScript cube;

    // Children named by item id (helmets, torses) or by weapon name.
    public Transform helmets;
    public Transform torses;
    public Transform weapons;

    public void Define_stats(string name, int level, int starLevel)
    {
        text_name.text = name;
        text_level.text = level + string.Empty;
        text_star.text = starLevel + string.Empty;
    }

    /// <summary>
    /// An id of -1 shows no item.
    /// </summary>
    public void Define_stuff(int f, int h, int cc, int hc, int helmet, int torse, string weapon)
    {
        cube.Clear();
        cube.SkinPlayer(f, h, hc, cc);

        Show(helmets, helmet + string.Empty);
        Show(torses, torse + string.Empty);
        Show(weapons, weapon);
    }

    private void Show(Transform items, string id)
    {
        foreach (Transform item in items)
        {
            item.gameObject.SetActive(item.name == id);
        }
    }
}
