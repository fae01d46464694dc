using UnityEngine;

public class MenuPlatformSwitch : MonoBehaviour {

	public GameObject android;
	public GameObject ios;

	void Awake() {
		this.ios.SetActive(false);
		this.android.SetActive(false);
		
		#if UNITY_IPHONE
			this.ios.SetActive(true);
		#elif UNITY_ANDROID
			this.android.SetActive(true);
		#endif
	}

}
