/*
 * A collectible star: the first trigger contact reports to the tutorial, plays particles and a
 * half-volume sound, and hides the model, and the touch flag ignores every later contact.
 */
using UnityEngine;

public class StarsScript : MonoBehaviour
{
    public TutorialScript tutorialScript;

    public GameObject modele;
    public ParticleSystem particles;

    public AudioClip clip;
    private bool touch = false;

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnTriggerEnter(Collider collider)
    {
        if (!touch)
        {
            tutorialScript.CountStar();

            touch = true;
            particles.Play();

            modele.SetActive(false);
            AudioSource.PlayClipAtPoint(clip, Vector3.zero, 0.5f);
        }
    }
}
