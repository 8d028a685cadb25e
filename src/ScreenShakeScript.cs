using UnityEngine;

public class ScreenShakeScript : MonoBehaviour
{
    public Camera myCamera;
    /// <summary>
    /// Time left to shake; it counts down at decreaseFactor per second, and while it is above zero
    /// the camera jumps to a random offset within shakeAmount every frame.
    /// </summary>
    public float shake;			
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    void Update()
    {
        if (shake > 0)
        {
            myCamera.transform.localPosition = Random.insideUnitSphere * shakeAmount;
            shake -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            // Resets a negative remainder but leaves the camera at its last shaken offset.
            shake = 0f;
        }
    }
}
