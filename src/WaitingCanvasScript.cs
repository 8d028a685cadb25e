using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The waiting room's canvas: the friends' panel with the key to share, and the launch button
/// whose press calls WaitingRoomScript.Launch_friends_game.
/// </summary>
public class WaitingCanvasScript : MonoBehaviour
{
    public GameObject friends_menu;
    public Text text_key;
    public GameObject launch_button;

    public void Show_friends_menu(string key)
    {
        friends_menu.SetActive(true);
        text_key.text = key;
    }

    public void ShowLaunchButton()
    {
        launch_button.SetActive(true);
    }

    public void HideLaunchButton()
    {
        launch_button.SetActive(false);
    }
}
