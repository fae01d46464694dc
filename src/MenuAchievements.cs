using UnityEngine;

/// <summary>
/// Holds achievement objects set in the inspector; no behaviour of its own.
/// </summary>
public class MenuAchievements : MonoBehaviour {
	public GameObject[] achievements;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
