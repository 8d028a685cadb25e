/*
 * Keeps one instance alive across scene loads; the first to wake is kept and any later copy
 * destroys itself.
 */
using UnityEngine;


namespace Prime31
{
	public class StoreKitEventListener : MonoBehaviour
	{
		private GameSettingsScript settings;
        private CheckBonusScript bonusScript;

		void Awake()
		{
			if (!exist)
			{
           	exist = true;
          		DontDestroyOnLoad(this.gameObject);
			}
			else{
				Destroy(this.gameObject);
			}
        }

        static bool exist = false;
	}
}
