using UnityEngine;

/// <summary>
/// News page: the icon animates while a newer news version than the one last opened exists.
/// The opened version is kept under "NewsVersion" (ResetSave keeps it).
/// </summary>
public class IDNews : MonoBehaviour
{
	public string newsUrl;
	public int newsVersion = 1;
	public Animation iconAnimation;

	void Start()
	{
		if (PlayerPrefs.GetInt("NewsVersion", 0) >= newsVersion) {
			DisableIconAnim();
		}
	}

	public void OpenNewsPage()
	{
		PlayerPrefs.SetInt("NewsVersion", newsVersion);
		DisableIconAnim();
		EtceteraBinding.showWebPage(newsUrl, false);
	}

	public void DisableIconAnim()
	{
		if (iconAnimation) {
			iconAnimation.Stop();
		}
	}
}
