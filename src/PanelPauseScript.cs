/*
 * Toggles the in-game pause panel and its close button together. Leave disconnects from Photon if
 * still connected, then loads the menu scene.
 */
using UnityEngine;

public class PanelPauseScript : MonoBehaviour 
{
	public GameObject button_close, all;

	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}

	public void Show_panel()
	{
		if (all.activeInHierarchy) {
			button_close.SetActive(false);
			all.SetActive(false);
		} else {
			button_close.SetActive(true);
			all.SetActive(true);
		}
	}

	public void Hide_panel()
	{
		button_close.SetActive(false);
		all.SetActive(false);
	}

	public void Leave()
	{	
		if (PhotonNetwork.connected) {
			Debug.Log("STILL CONNECTED ??");
			PhotonNetwork.Disconnect();
		}

		Application.LoadLevel("menu");
	}
}
