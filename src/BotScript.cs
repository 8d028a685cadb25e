/*
 * Drives a bot player by feeding simulated joystick input to its PlayerController, with difficulty
 * taken from the level stored in the game settings. Update keeps two coroutine loops alive, one
 * deciding whether to start aiming and one detecting when the bot is stuck. While aiming,
 * FixedUpdate recomputes the throw direction toward the enemy and Fire releases the throw after a
 * short hold. Trigger detectors call Go_left, Go_right and Jump to steer it.
 */
using UnityEngine;
using System.Collections;

public class BotScript : MonoBehaviour {

	public enum direction{left, right, stand};
	private enum difficulty{easy, medium, hard};

	public BotDetectorScript[]	botDetector;

	public direction curr_dir;
	public float aim_y = 0.5f;

	public Transform enemy;
	private GameObject[] all_players;
	private PlayerController playerController;
	private Vector3 arrowDir;
	private bool askFire = true;
	private bool loadFire = false;
	private bool canFire = true;
	private bool checkPos = true;
	private Vector3 sav_pos;

	private float YouShoudFeelBad = 0f;

	private GameSettingsScript settings;
	private difficulty curr_difficulty;
	// Use this for initialization
	void Awake ()
	{
		playerController = GetComponent<PlayerController>();
		arrowDir = new Vector3(0,0,0);
		settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
		// Levels up to 10 are easy, up to 20 medium, anything higher hard.
		if(settings.myLevel <= 10)
		{
			curr_difficulty = difficulty.easy;
		}
		else if(settings.myLevel <= 20)
		{
			curr_difficulty = difficulty.medium;
		}
		else
		{
			curr_difficulty = difficulty.hard;
		}
	}

	void OnEnable()
	{
		botDetector[0].gameObject.SetActive(true);
		botDetector[1].gameObject.SetActive(true);
		sav_pos = transform.position;
	}
	void OnDisable()
	{
		StopAllCoroutines ();
		// Resets the loop flags so both coroutines restart when the bot is enabled again.
		askFire = canFire = checkPos = true;
	}
	// Use this for initialization
	void Start ()
	{
		all_players = GameObject.FindGameObjectsWithTag("Player");
		
		// The enemy is whichever of the first two Player-tagged objects is not this bot.
		if(all_players[0].transform == transform)
		{
			enemy = all_players[1].transform;
		}
		else
		{
			enemy = all_players[0].transform;
		}
		curr_dir = direction.left;
		Go_left(false);
	}
	// Update is called once per frame
	void Update ()
	{
		// Each flag is cleared as its coroutine starts, so at most one of each runs at a time.
		if(askFire)
			StartCoroutine("Try_fire");
		if(checkPos)
			StartCoroutine(CheckStuck());
	}
	void FixedUpdate()
	{
		if(loadFire)
		{
			Define_direction();
		}
	}

	IEnumerator CheckStuck()
	{
		checkPos = false;
		yield return (new WaitForSeconds(0.3f));
		checkPos = true;
		// Moving less than 0.5 units in 0.3 s counts as stuck: the bot jumps, then resumes full
		// speed in its current direction.
		if ((transform.position - sav_pos).magnitude < 0.5f)
		{
			playerController.On_JoystickMove(new Vector2(0, 1));
			yield return new WaitForSeconds(0.01f);
			if(curr_dir == direction.left)
            {
				Go_left(true);
            }
			else
            {
				Go_right(true);
            }
		}
		sav_pos = transform.position;
	}

	IEnumerator Try_fire()
	{
		askFire = false;
		float wait_fire = 0.3f;
		if(curr_difficulty == difficulty.easy)
		{
			wait_fire = 0.7f;
		}
		yield return new WaitForSeconds(wait_fire);
		// Coin flip: 0 starts aiming, 1 lets Update retry on the next frame.
		int action = Random.Range(0, 2);
		if(action == 0)
		{
			loadFire = true;
			// On easy after at least 1 counted arrow, or on medium after at least 3, a random 1 to
			// 2 is added to the aim height; this class never resets it.
			if (((playerController.countArrowBot >= 1)&& curr_difficulty  == difficulty.easy) || ((playerController.countArrowBot >= 3) && curr_difficulty == difficulty.medium))
			{
				YouShoudFeelBad = Random.Range(1f, 2f);
			}
		}
		else
		{
			askFire = true;
		}

	}
	public void Define_direction()
	{
		float distance_ennemy = (transform.position - enemy.position).magnitude;
		// Aim height above the enemy grows with distance: 0.5 under 10 units, 3 under 15,
		// otherwise 4.5; e.g. at 12 units with no extra the bot aims 3 units above the enemy.
		if(distance_ennemy < 10)
		{
			aim_y = 0.5f;
		}
		else if (distance_ennemy < 10)
		{
			aim_y = 1.2f;
		}
		else if (distance_ennemy < 15)
		{
			aim_y = 3f;
		}
		else
		{
			aim_y = 4.5f;
		}
		aim_y += YouShoudFeelBad;
		Vector3 target = new Vector3(enemy.position.x, enemy.position.y + aim_y , enemy.position.z);
        arrowDir = transform.position - target;
        arrowDir = arrowDir.normalized;
		// Negating the bot-minus-target vector gives the unit direction from the bot toward the
		// target.
		playerController.On_JoystickFire(new Vector2(-arrowDir.x, -arrowDir.y));
		if(canFire)
			StartCoroutine("Fire");
	}

	IEnumerator Fire()
	{
		// Holds the aim for 0.4 to 0.7 s, releases the throw and re-arms the decision loop.
		float waitFire = Random.Range(0.4f, 0.7f);
		canFire = false;
		yield return (new WaitForSeconds(waitFire));
		playerController.On_JoystickFireEnd();
		canFire = true;
		askFire = true;
		loadFire = false;
	}

	public void Go_right(bool full)
	{
		curr_dir = direction.right;
        if (full)
        {
			playerController.On_JoystickMove(new Vector2(1, 0));
		}
		else
        {
			playerController.On_JoystickMove(new Vector2(Random.Range(0.5f, 1f), 0));
		}
	}

	public void Go_left(bool full)
	{
		curr_dir = direction.left;
        if (full)
        {
			playerController.On_JoystickMove(new Vector2(-1, 0));
		}
		else
        {
			playerController.On_JoystickMove(new Vector2(Random.Range(-1,-0.5f), 0));
		}
	}

	public void Go_stay()
	{
		curr_dir = direction.stand;
        playerController.On_JoystickMove(new Vector2(0, 0));
	}

	public void Jump()
	{
		StartCoroutine(jump_walk());
	}
	IEnumerator jump_walk()
	{
		playerController.On_JoystickMove(new Vector2(0, 1));
		yield return new WaitForSeconds(0.01f);
		// Random 0 to 99: 60% keep moving at full speed, 20% reverse at partial speed, 20% stop.
		int random = Random.Range(0, 100);
		if(random < 60)
		{
			if(curr_dir == direction.left)
			{
				Go_left(true);
			}
			else
			{
				Go_right(true);
			}
		}
		else if (random < 80)
		{
			if(curr_dir == direction.left)
			{
				Go_right(false);
			}
			else
			{
				Go_left(false);
			}
		}
		else
		{
			Go_stay();
		}
	}
}
