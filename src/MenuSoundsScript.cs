/*
 * Holds an array of menu audio clips, and the class plays none of them itself.
 */
using UnityEngine;

public class MenuSoundsScript : MonoBehaviour
{
    public AudioClip[] sounds;
}
