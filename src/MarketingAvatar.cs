/*
 * Serializable name, score and avatar path; GameSettings loads the image from Resources under
 * "Marketing/".
 */
using UnityEngine;

[System.Serializable]
public class MarketingAvatar
{
	public string playerName;
	public string avatarPath;
	public int score;
}
