/*
 * Connects to Photon, joins a random room or creates one, and spawns the local player there. The
 * master client spawns on the left and other clients on the right. Buffered RPCs then set the
 * player's color, facing and score row for every client. Pausing the app saves preferences,
 * disconnects and returns to the menu.
 */
using UnityEngine;

public class SkillMatchmaker : Photon.MonoBehaviour
{
	public ScoreScript score;

	// Use this for initialization
	void Start ()
	{
		Debug.Log("try to connect");
		PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
		// The string is the game version; Photon matches only clients that use the same value.
		PhotonNetwork.ConnectUsingSettings("0.1");

        PhotonNetwork.sendRate = 30;
        PhotonNetwork.sendRateOnSerialize = 30;
	}
	
	void OnEnable()
	{
		Debug.Log("join lobby");
	}

	void OnJoinedLobby ()
	{
		PhotonNetwork.JoinRandomRoom();
	} 

	void OnPhotonRandomJoinFailed()
	{
		Debug.Log("no room, create one");
		// A null name lets Photon generate the room name.
		PhotonNetwork.CreateRoom(null);
	}

	void OnJoinedRoom()
	{
		Debug.Log("join room");

        Vector3 spawnPos;
        Vector3 spawnRot;
        if (PhotonNetwork.isMasterClient)
        {
            spawnPos = new Vector3(-6.8F, -4.5F, 0);
            spawnRot = new Vector3(0, 90, 0);
        }
        else
        {
            spawnPos = new Vector3(6.8F, -4.5F, 0);
            spawnRot = new Vector3(0, 90, 0);
        }

		GameObject player = PhotonNetwork.Instantiate("PlayerArrow", spawnPos, Quaternion.Euler(spawnRot), 0);
        player.GetComponent<PlayerController>().enabled = true;
        player.GetComponent<PhotonView>().RPC("changeColor", PhotonTargets.AllBuffered);

        // RotateBody is sent twice, first left and then right for player ID 1 or left again
        // otherwise. Both are buffered, so late joiners replay them in that order.
        player.GetComponent<PhotonView>().RPC("RotateBody", PhotonTargets.AllBuffered, "left");
        if (PhotonNetwork.player.ID == 1)
        {
            player.GetComponent<PhotonView>().RPC("RotateBody", PhotonTargets.AllBuffered, "right");
        }
        else
        {
            player.GetComponent<PhotonView>().RPC("RotateBody", PhotonTargets.AllBuffered, "left");
        }

        // score is optional; without it, no score row is added.
        if (score)
		    score.GetComponent<PhotonView>().RPC("New_player", PhotonTargets.AllBuffered, PhotonNetwork.player.ID+"", PlayerPrefs.GetString("pseudo", string.Empty));
	}

	void Update ()
	{
		
	}
    
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Debug.Log("player left" + otherPlayer.ID);
    }

    void OnPhotonPlayerConnected()
    {
        Debug.Log("new player");
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            PlayerPrefs.Save();
            PhotonNetwork.Disconnect();
            Application.LoadLevel("menu");
        }
    }
}
