/*
 * Shows the Photon ping on this object's Text. Update starts a coroutine whenever the show flag is
 * set, and the coroutine clears the flag, waits half a second, writes the value and sets the flag
 * again.
 */
using UnityEngine;
using System.Collections;

public class ShowPing : MonoBehaviour {

    private UnityEngine.UI.Text text;

    void Awake()
    {
        text = GetComponent<UnityEngine.UI.Text>();
    }
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (show)
        {
            StartCoroutine("show_PING");
        }
	}

    private bool show = true;

    IEnumerator show_PING()
    {
        show = false;
        yield return new WaitForSeconds(.5F);
        show = true;
        text.text = PhotonNetwork.GetPing() + ""; 
    }
}
