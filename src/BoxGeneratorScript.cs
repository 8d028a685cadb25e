/*
 * Spawns networked items over time: a Box at a random x from -10 to 10 and height 9 every 12 to 29
 * s, each handed the current player list, and one Smash_cube at x -14 to 13 after 18 to 35 s.
 */
using UnityEngine;

public class BoxGeneratorScript : MonoBehaviour
{

	public float rate = 1f;
	public bool can_pop = false;
	private PlayerController[] all_playersController;
	private BoxScript boxScript;
	// Use this for initialization
	void Awake ()
	{
	}
	void Start ()
	{
		// The player list is built after 7 s and rebuilt before each box, so players who joined
		// later are included.
		Invoke ("DefineAllPlayers", 7f);
		Invoke("Allow_pop", Random.Range(12,30));
		Invoke ("Pop_smash", Random.Range(18, 36));
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(can_pop)
		{
			can_pop = false;
			GameObject box = PhotonNetwork.Instantiate ("Box", new Vector3 (Random.Range(-10f,10f), 9, 0), Quaternion.identity,0);
			boxScript = box.GetComponent<BoxScript>();
			DefineAllPlayers();
			boxScript.DefineAllPlayers(all_playersController);
			Invoke("Allow_pop", Random.Range(12,30));
		}
	}
	private void DefineAllPlayers()
	{
		print("Define Player");
		GameObject [] players = GameObject.FindGameObjectsWithTag("Player");
		all_playersController = new PlayerController[players.Length];
		for(int i = 0; i < all_playersController.Length; i++)
		{
			all_playersController[i] = players[i].GetComponent<PlayerController>();
		}
	}
	private void Pop_smash()
	{
		PhotonNetwork.Instantiate ("Smash_cube", new Vector3 (Random.Range(-14,14), 0, 0), Quaternion.identity, 0);
	}
	private void Allow_pop()
	{
		can_pop = true;
	}
}
