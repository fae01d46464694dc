using System;
using UnityEngine;

/// <summary>
/// The sound set CustomAudioClip already is; Init() readies it for sources given later.
/// </summary>
[Serializable]
public class CustomAudioSourceData : CustomAudioClip
{
	public void Init()
	{
		Init(null);
	}
}
