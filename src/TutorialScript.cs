using UnityEngine;

/// <summary>
/// The tutorial is done once every star is collected: both tutorial flags are set and the menu
/// loads.
/// </summary>
public class TutorialScript : MonoBehaviour
{
    public StarsScript[] stars;

    private int count;

    public void CountStar()
    {
        count++;

        if (count >= stars.Length)
        {
            PlayerPrefs.SetInt("tutorial_fk", 1);
            PlayerPrefs.SetInt("tutorial_kub", 1);

            Application.LoadLevel("menu");
        }
    }
}
