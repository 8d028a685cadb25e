/*
 * Networked projectile behaviour shared by every thrown weapon type. The owner calls Launch, which
 * derives launch force and a delayed gravity switch from load time and accuracy and broadcasts
 * size and fire effects by RPC. On the first collision the owner decides the outcome, sends kill,
 * score, box, smash-cube and effect RPCs to all clients, then freezes the body and
 * network-destroys it after a delay. Other clients only play sounds and the effects those RPCs
 * trigger.
 */
using UnityEngine;

public class Arrow : Photon.MonoBehaviour
{

	public float forceLaunch;
	public AudioClip[] allSounds;
	
	public AudioClip[] impactSounds;
    public AudioClip explodeSounds;
	public Transform centerOfMass;
	public PlayerController myPlayer;
	private int myID;
	private Collider myCollider;
	public ParticleSystem blood;
	public ParticleSystem impactParticles;
	public ParticleSystem flyingParticles;
	public enum type {arrow = 0, axe = 1, slingshot = 2, shuriken = 3, military_knife = 4, crossbow_arrow = 5,water_balloon = 6,ventouse = 7, can = 8, lance = 9, kunai = 10};
	public Arrow.type curr_type;
	public Animator animator;
	public bool doubleSize;
	public float timeLoad;
	private float  timeGravity = 0.2f;

	private MeshRenderer[] meshRenderers;
	bool dead = false;

    private ParticleSystem fireParticles;
    private ParticleSystem explodeParticles;
    private bool onFire = false;

    void Awake ()
    {
		GetComponent<Rigidbody>().centerOfMass = centerOfMass.position;
		myCollider = GetComponent<BoxCollider>();
		meshRenderers = GetComponentsInChildren<MeshRenderer>();
		fireParticles 	= transform.Find("Fire").GetComponent<ParticleSystem>();
		explodeParticles = transform.Find ("explode").GetComponent<ParticleSystem>();
	}
	/// <summary>
	/// Runs on every client, so each copy stores the firing player's ID, which is later passed to
	/// boxes this projectile explodes.
	/// </summary>
	[PunRPC]
	public void Define_id(int id)
	{
		myID = id;
	}

	void OnEnable()
	{
	}

	// Use this for initialization
	void Start ()
	{
		if(myPlayer && photonView.isMine)
		{
			photonView.RPC("Define_id", PhotonTargets.All, myPlayer.GetID());
		}
		AudioSource.PlayClipAtPoint(allSounds[Random.Range(0, allSounds.Length)], Vector3.zero, 0.25f);
	}
	public int getID()
	{
		return myID;
	}
	public void Launch (Vector3 front, bool fire, int accuracy)
	{
		if(doubleSize == true)
		{
			photonView.RPC("IncreaseSize", PhotonTargets.All);
		}
		onFire = fire;
		if (onFire)
		{
			photonView.RPC("FireWeapon", PhotonTargets.All);
		}
		// Worked example, accuracy 50 and timeLoad 0.5: bonus = 750 + 750 * 30 / 100 = 975;
		// timeLoad scales to 0.3, so gravity waits 0.3 * 0.2 / 0.6 = 0.1 s and force is 0.3 * 750
		// / 0.6 = 375, plus 975 = 1350.
		float bonusAcuracy = 750 + (750 * (accuracy * 0.6f)/100);
		timeLoad *= 0.6f;
		// A negative load becomes 0.2 rather than 0; loads above 0.6 are capped, so the load part
		// of the force stays at most 750 and the gravity delay at most 0.2 s.
		if(timeLoad < 0)
		{
			timeLoad = 0.2f;
		}
		if(timeLoad > 0.6f)
		{
			timeLoad = 0.6f;
		}
		timeGravity = (timeLoad * 0.2f)/0.6f;
		forceLaunch = (timeLoad * 750)/0.6f;
		forceLaunch += bonusAcuracy;

		if(photonView.isMine)
		{
			Invoke ("AddGravity", timeGravity);
		}
		if(photonView.isMine)
		{
			GetComponent<Rigidbody>().AddForce((front * forceLaunch));
		}
	}
	[PunRPC]
	public void FireWeapon()
	{
		fireParticles.Play();
	}
	[PunRPC]
	public void IncreaseSize()
	{
		transform.localScale = new Vector3 (2.0f, 2.0f, 2.0f);
	}
	/// <summary>
	/// Lets the projectile fly without gravity for the first part of its flight; skipped once it
	/// has hit something.
	/// </summary>
	void AddGravity()
	{
		if(!dead)
		{
			GetComponent<Rigidbody>().useGravity = true;
		}
	}

	public void defineAsMine()
	{
		myCollider.isTrigger = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if ( photonView.isMine && !GetComponent<Rigidbody>().isKinematic)
		{
			Quaternion turn_to = transform.rotation;
			// A zero velocity gives no direction to look along, so the previous rotation is kept.
			if (GetComponent<Rigidbody>().velocity != Vector3.zero)
			{
				turn_to.SetLookRotation(GetComponent<Rigidbody>().velocity);
			}
			
			transform.rotation = turn_to;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		// The impact sound plays on every client; everything below runs only on the owner and only
		// before the projectile is marked dead.
		if(collision.transform.tag != "Killarrow")
		{
			AudioSource.PlayClipAtPoint(impactSounds[Random.Range(0, impactSounds.Length)], Vector3.zero, 0.25f);
		}
		if(photonView.isMine && !dead)
		{
			if(onFire)
			{
                photonView.RPC ("ExplodeFire", PhotonTargets.All);
			}
			// Outside the waiting scene both branches send GoDie and blood to all clients; only
			// the unshielded branch credits ArrowScore to the shooter, buffered so later joiners
			// receive it, while the shielded branch hides the projectile after 0.1 s.
			if (collision.transform.tag == "Player" && Application.loadedLevelName != "waiting")
			{
				PlayerController target = collision.transform.GetComponent<PlayerController>();
				if(target)
				{
					int death_id = target.GetID();
					if(target.getShield() == false)
					{
						collision.transform.GetComponent<PhotonView>().RPC("GoDie",PhotonTargets.All);
						photonView.RPC("touch", PhotonTargets.All, collision.contacts[0].point);
						myPlayer.photonView.RPC("ArrowScore",PhotonTargets.AllBuffered, death_id);
					}
					else
					{
						collision.transform.GetComponent<PhotonView>().RPC("GoDie",PhotonTargets.All);
						photonView.RPC("touch", PhotonTargets.All, collision.contacts[0].point);
						HideQuickly(0.1f);
					}
				}
			}
			else if (collision.transform.tag == "Player" && Application.loadedLevelName == "waiting")
			{
				photonView.RPC("touch_ground", PhotonTargets.All, collision.contacts[0].point);
				HideQuickly (0.1f);
			}
			if (collision.transform.tag != "Player")
			{
				photonView.RPC("touch_ground", PhotonTargets.All, collision.contacts[0].point);
			}

			// A smash cube already touched 2 or more times is awarded to the shooter and
			// destroyed; a less-touched cube is sent Touch instead.
			if(collision.transform.tag == "Smash")//collision Smashcube
			{
				SmashCubeScript smashCube = collision.transform.GetComponent<SmashCubeScript>();
				if(smashCube.getTouch () >= 2)
				{
					myPlayer.photonView.RPC ("ReceiveSmashCube", PhotonTargets.All);
					collision.transform.GetComponent<PhotonView>().RPC("DestroyMe", PhotonTargets.All);
				}
				else
				{
					collision.transform.GetComponent<PhotonView>().RPC("Touch", PhotonTargets.All);
				}
				HideQuickly (0.2f);
			}
			if(collision.gameObject.tag == "Box")//ObjectBox
			{
				collision.transform.GetComponent<PhotonView>().RPC("Explode", PhotonTargets.All, myID);
			}
			// Every collision that is not a Target, including the player and smash-cube cases
			// above, also schedules destruction after 2 s; the earlier, shorter Invoke still runs
			// first.
			if(collision.transform.tag == "Target")
			{
				photonView.RPC("touch_ground", PhotonTargets.All, collision.contacts[0].point);
				collision.collider.SendMessage("Touch");
				HideQuickly(0.1f);
			}
			else
			{
				HideQuickly(2f);
			}
		}
	}
	/// <summary>
	/// Sets dead, freezes the body and disables the collider at once so no later contact is
	/// processed, then destroys after the given delay.
	/// </summary>
	void HideQuickly (float time)
	{
		dead = true;
		GetComponent<Rigidbody>().isKinematic = true;
		myCollider.enabled = false;
		Invoke ("Destroy", time);
	}
	/// <summary>
	/// Effects play on every client, but only the owner searches for victims, so each kill and
	/// score is sent once.
	/// </summary>
	[PunRPC]
	void ExplodeFire()
	{
		explodeParticles.Play();
		fireParticles.Stop();
		AudioSource.PlayClipAtPoint(explodeSounds, Vector3.zero, 0.3f);
		//Check if ennemy around
		if (photonView.isMine)
		{
			CheckPlayerAround();
		}
	}
	void CheckPlayerAround()
	{
		// Finds colliders within 2.1 units on layer 12 only (mask 1 << 12 = 4096); each
		// Player-tagged one is killed and credited to the shooter.
		Collider [] cols = Physics.OverlapSphere(transform.position, 2.1f, (1 << 12));
		for(int index = 0; index < cols.Length; index++)
		{
			if(cols[index].transform.tag == "Player")
			{
				cols[index].transform.GetComponent<PhotonView>().RPC("GoDie",PhotonTargets.All);
				int death_id = cols[index].transform.GetComponent<PlayerController>().GetID();
				myPlayer.photonView.RPC("ArrowScore",PhotonTargets.AllBuffered, death_id);
			}
		}
	}
	[PunRPC]
	void disableCollider()
	{
		GetComponent<Rigidbody>().isKinematic = true;
		myCollider.enabled = false;
	}
	[PunRPC]
	void touch_ground(Vector3 impact)
	{
		if(impactParticles)
			impactParticles.Play ();
		if(flyingParticles)
			flyingParticles.Stop();
		animator.CrossFade("impact", 0.1f);
	}
	[PunRPC]
	void touch(Vector3 impact)
	{
		// Hides the meshes and moves the blood effect to the contact point; arrows play the impact
		// animation while axes and shurikens freeze theirs.
		foreach (MeshRenderer mesh in meshRenderers)
			mesh.enabled = false;
		AudioSource.PlayClipAtPoint(impactSounds[Random.Range(0, impactSounds.Length)], Vector3.zero, 0.8f);
		blood.transform.position = impact;
		blood.Play ();
		if(impactParticles)
			impactParticles.Play ();
		if(curr_type == Arrow.type.arrow)
			animator.CrossFade("impact", 0.1f);
		if(curr_type == Arrow.type.axe || curr_type == Arrow.type.shuriken)
			animator.enabled = false;

	}
	
	/// <summary>
	/// Only the owner may network-destroy; on other clients this does nothing and the copy goes
	/// away through Photon's destroy.
	/// </summary>
	void Destroy()
	{
		if(photonView.isMine)
		PhotonNetwork.Destroy(gameObject);
	}
}
