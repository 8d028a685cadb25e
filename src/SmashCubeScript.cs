/*
 * A networked cube that is pushed up and to the right once at start. The Touch RPC counts hits and
 * plays particles, and DestroyMe removes the cube only on the owning client.
 */
using UnityEngine;

public class SmashCubeScript : Photon.MonoBehaviour {
    public float speed;
    public ParticleSystem particles_touch;

    private int count_touch;
	// Use this for initialization
	void Start ()
    {
        GetComponent<Rigidbody>().AddForce(new Vector3(150, 150, 0));
    }
	
	// Update is called once per frame
	void Update () 
    {	

	}

    public int getTouch()
    {
        return count_touch;
    }

    [PunRPC]
    private void Touch()
    {
        count_touch++;
        particles_touch.Play();
    }

    [PunRPC]
    void DestroyMe()
    {
        if (photonView.isMine)
            PhotonNetwork.Destroy(this.gameObject);
    }
}
