/*
 * Builds a random bot profile in static fields and spawns the bot as a networked player. Awake
 * fills the profile through Generate_stuff, which also picks a weapon; Start then instantiates the
 * player prefab, flags it as a bot and announces its name to the score board when one exists.
 * Because the fields are public and static, other code can read the last generated profile without
 * a reference to this object.
 */
using UnityEngine;

public class BotGeneratorScript : MonoBehaviour {

	public static string cubeName = null;
	public static int 	level;
	public static int 	star_level;
	public static int 	face;			//define_face
	public static int 	hair;			//define_hairstyle
	public static int 	cube_color;		//define_color;
	public static int 	hair_color;	//define_hair_color;
	public static int 	helmet;
	public static int 	torse;
	public static string weapon;
	public static string projectiles;

	private ScoreScript score;
	// Use this for initialization
	void Awake ()
	{
		if(GameObject.Find ("score"))
		{
			score = GameObject.Find ("score").GetComponent<ScoreScript>();
		}
		Generate_stuff();
	}
	
	// Use this for initialization
	void Start ()
	{
		Add_player(false);//online
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	/// <summary>
	/// Spawns at (9.36, -1, 0) turned 90 degrees about Y; the colour and body-rotation RPCs are
	/// buffered, so players joining later also apply them.
	/// </summary>
	private void Add_player(bool offline)
	{
		Vector3 AddPlayerPos 	= new Vector3(9.36f, -1.0f, 0.0f);
		Vector3 rotate 			= new Vector3(0, 90, 0);
		GameObject newPlayer = PhotonNetwork.Instantiate("PlayerArrow", AddPlayerPos, Quaternion.Euler(rotate), 0);
		newPlayer.GetComponent<PlayerController>().bot = true;
		newPlayer.GetComponent<PlayerController>().enabled = true;
		newPlayer.GetComponent<PhotonView>().RPC("changeColor", PhotonTargets.AllBuffered);
		newPlayer.GetComponent<PhotonView>().RPC("RotateBody", PhotonTargets.AllBuffered, "left");
		newPlayer.GetComponent<PhotonView>().RPC("RotateBody", PhotonTargets.AllBuffered, "left");
		if(!offline && score)//online
		{
			// Registers the bot under the ID string "9" with its generated name.
			score.GetComponent<PhotonView>().RPC("New_player", PhotonTargets.AllBuffered, 9 + string.Empty, string.Empty + cubeName);
		}
	}

	/// <summary>
	/// Integer Random.Range excludes its upper bound: level 1 to 30, star level 3 to 9, face 0 to
	/// 4, hair and both colours 0 to 5, helmet and torso 11 to 19. A volunteer bot is named BOT,
	/// though a random name is still drawn first.
	/// </summary>
	public static void Generate_stuff()
	{
		cubeName = Generate_name();
		if(WaitingRoomScript.volonteerBot == true)
		{
			cubeName = "BOT";
		}
		level = Random.Range(1, 31);
		star_level = Random.Range (3, 10);
		face = Random.Range(0, 5);			//define_face
		hair = Random.Range(0, 6);			//define_hairstyle
		cube_color = Random.Range(0, 6);		//define_color;
		hair_color = Random.Range(0, 6);	//define_hair_color;
		helmet = Random.Range(11,20);
		torse = Random.Range(11,20);
		Generate_weapon();
	}
	/// <summary>
	/// Draws i from 0 to 99 and builds a capitalised name from alternating consonant and vowel
	/// picks, with y counted as a vowel: 0–20 and 41–60 give five letters CVCVC, 21–40 gives seven
	/// ending in two vowels, 61–80 gives CVCVCCV, and 81–99 gives CVCV plus a number 0 to 98. Every
	/// i lands in a branch, so the initial value is never returned. Example: picks d, a, m, o, r
	/// give Damor.
	/// </summary>
	private static string Generate_name()
	{
		string cubeName = "abcdefghijklmnop";
		string consonnes = "qwrtpsdfghjklzxcvbnm";
		string voyelles = "aeiouy";
		int i = Random.Range(0, 100);
		if(i <= 20)
		{
			cubeName = consonnes[Random.Range(0, consonnes.Length)].ToString().ToUpper() + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + consonnes[Random.Range(0, consonnes.Length)] + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + consonnes[Random.Range(0, consonnes.Length)];
		}
		else if (i <= 40)
		{
			cubeName = consonnes[Random.Range(0, consonnes.Length)].ToString().ToUpper() + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + consonnes[Random.Range(0, consonnes.Length)] + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + consonnes[Random.Range(0, consonnes.Length)] + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + voyelles[Random.Range(0, voyelles.Length)];
		}
		else if (i <= 60)
		{
			cubeName = consonnes[Random.Range(0, consonnes.Length)].ToString().ToUpper() + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + consonnes[Random.Range(0, consonnes.Length)] + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + consonnes[Random.Range(0, consonnes.Length)] + string.Empty;
		}
		else if (i <= 80)
		{
			cubeName = consonnes[Random.Range(0, consonnes.Length)].ToString().ToUpper() + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + consonnes[Random.Range(0, consonnes.Length)] + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + consonnes[Random.Range(0, consonnes.Length)] + string.Empty + consonnes[Random.Range(0, consonnes.Length)] + string.Empty + voyelles[Random.Range(0, voyelles.Length)];
		}
		else if (i <= 100)
		{
			cubeName = consonnes[Random.Range(0, consonnes.Length)].ToString().ToUpper() + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + consonnes[Random.Range(0, consonnes.Length)] + string.Empty + voyelles[Random.Range(0, voyelles.Length)] + string.Empty + Random.Range(0, 99);
		}
		return (cubeName);
	}
	/// <summary>
	/// Draws 11 to 22 and sets a matching weapon prefab name and projectile name for each of those
	/// twelve values, so both fields are replaced on every call; e.g. 14 gives Weapon_Gun firing
	/// Bullet_Laser.
	/// </summary>
	private static void Generate_weapon()
	{
		int i = Random.Range(11, 23);
		if(i == 11)
		{
			weapon = "LegendaryWeapon_Trident";
			projectiles = "LegendaryWeapon_Trident";
		}
		else if(i == 12)
		{
			weapon = "LegendaryWeapon_Hammer";
			projectiles = "LegendaryWeapon_Hammer";
		}
		else if(i == 13)
		{
			weapon = "LegendaryWeapon_Gun";
			projectiles = "LegendaryWeapons_Cannonball";
		}
		else if(i == 14)
		{
			weapon = "Weapon_Gun";
			projectiles = "Bullet_Laser";
		}
		else if(i == 15)
		{
			weapon = "Weapon_Bones";
			projectiles = "Weapon_bone";
		}
		else if(i == 16)
		{
			weapon = "Weapon_Broom";
			projectiles = "Broom";
		}
		else if(i == 17)
		{
			weapon = "Weapon_SuctionCup";
			projectiles = "Cleaner_toilet";
		}
		else if(i == 18)
		{
			weapon = "Weapon_Knife";
			projectiles = "Cleaver";
		}
		else if(i == 19)
		{
			weapon = "Weapon_Mace";
			projectiles = "Mace";
		}
		else if(i == 20)
		{
			weapon = "Weapon_Needle";
			projectiles = "Needle";
		}
		else if(i == 21)
		{
			weapon = "Weapon_Blunderbuss";
			projectiles = "Bullet_pistolet";
		}
		else if(i == 22)
		{
			weapon = "Weapon_Lance";
			projectiles = "Egyptian_lance";
		}
	}
}
