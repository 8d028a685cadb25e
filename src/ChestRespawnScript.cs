/*
 * Plays sounds[0] each time the object is enabled, and sounds[1] plus the child particles on its
 * first collision after that. Disabling it restores the Awake position and re-arms the collision
 * effect, so the object can be reused by toggling it active.
 */
using UnityEngine;

public class ChestRespawnScript : MonoBehaviour {
  public AudioClip[] sounds;

  public float volume = 0.5f;
  private Vector3 pos;

  private ParticleSystem particles;
  private bool can_particles = true;

  private void Awake() {
    particles = GetComponentInChildren<ParticleSystem>();

    pos = transform.position;
  }

  private void OnEnable() {
    // A volume of 0 or less silences both clips; they play at the world origin, not at the chest.
    if (volume > 0) {
      AudioSource.PlayClipAtPoint(sounds[0], Vector3.zero, volume);
    }
  }

  private void OnDisable() {
    transform.position = pos;
    can_particles = true;
  }

  private void Start() {}

  // Update is called once per frame
  private void Update() {}

  private void OnCollisionEnter(Collision collision) {
    if (can_particles) {
      if (volume > 0) {
        AudioSource.PlayClipAtPoint(sounds[1], Vector3.zero, volume);
      }

      can_particles = false;
      particles.Play();
    }
  }
}
