/*
 * Trigger on a bot that steers it on contact: projectiles, boxes, smash cubes and mid_jump are
 * ignored; anything beyond x -11 or named right sends it right, beyond x 11 or named left sends it
 * left, and anything else makes it jump.
 */
using UnityEngine;

public class BotDetectorScript : MonoBehaviour {

	public BotScript botScript;
	// Use this for initialization
	void Awake ()
	{
	
	}
	
	void Start ()
	{
	}
	// Update is called once per frame
	void Update ()
	{
	
	}
	void OnTriggerEnter(Collider other)
	{
		if(other.tag != "Arrow" && other.tag != "Smash" && other.tag != "Box" && other.name != "mid_jump")//collider
		{
			if(other.transform.position.x < -11 || other.name == "right")
			{
				botScript.Go_right(false);
			}
			else if (other.transform.position.x > 11 || other.name == "left")
			{
				botScript.Go_left(false);
			}
			else
			{
				botScript.Jump();
			}
		}
	}
}
