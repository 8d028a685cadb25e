using UnityEngine;

public class StoreKitScript : MonoBehaviour  {

    private GameSettingsScript settings;

    /// <summary>
    /// Shared by all instances; set by the first Awake and never cleared afterward.
    /// </summary>
    private static bool exist = false;

    private void Awake() {
        // The first instance persists across scene loads; later copies, such as on scene reload,
        // destroy themselves.
        if (!exist)
        {
            exist = true;
            DontDestroyOnLoad(gameObject);
        }
        else 
            Destroy(gameObject);
    }
}
