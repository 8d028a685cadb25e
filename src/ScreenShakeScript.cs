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
    private Vector3 defaultPos;

    void Awake()
    {
        defaultPos = myCamera.transform.localPosition;
    }

    void Update()
    {
        if (shake > 0)
        {
            myCamera.transform.localPosition = Random.insideUnitSphere * shakeAmount;
            shake -= Time.deltaTime * decreaseFactor;
            if (shake <= 0)
                myCamera.transform.localPosition = defaultPos;
        }
        else
        {
            // Resets a negative remainder; the camera was put back at its rest position when the
            // timer ran out.
            shake = 0f;
        }
    }
}
