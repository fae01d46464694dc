/*
 * Plays sounds after a delay. AddDelayed queues a DelayedSFX holding either an audio source or a
 * clip plus a countdown. Update decrements every countdown each frame, then plays and removes the
 * entries that reach zero. The queue is static but created in Awake, so an AudioManager must have
 * woken before anything is queued, and a later Awake discards any pending sounds. The private
 * helpers read and write a small JSON config per clip name holding a sound3D flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One queued sound. Each constructor sets only one of audio or clip; position is stored but Update
/// never reads it.
/// </summary>
public class DelayedSFX {
	public DelayedSFX(CustomAudioSourceData a, Vector3 pos, float t) {
		audio = a;
		timer = t;
		position = pos;
	}
	
	public DelayedSFX(CustomAudioClip c, Vector3 pos, float t) {
		clip = c;
		timer = t;
		position = pos;
	}

	public		CustomAudioSourceData	audio;
    public      CustomAudioClip         clip;
	public		float					timer;
	public		Vector3					position;
}

public class AudioManager : MonoBehaviour {	
	private 	static List<DelayedSFX> 				queueSfx;
	private 	static Dictionary<string, AudioClip> 	clips;

	void Awake() {		
		queueSfx 			= new List<DelayedSFX>();
		clips 				= new Dictionary<string, AudioClip>();
	}
	
	void Update() {
		// Prepare some frame vars
		float deltaTime = GameStatusSingleplayer.realtimeDelta;

        // Iterating backward lets RemoveAt run inside the loop without skipping the next entry.
        // Timers count down by GameStatusSingleplayer.realtimeDelta rather than Time.deltaTime.
        for (int i = queueSfx.Count - 1; i >= 0; i--)
        {
            DelayedSFX sfx = queueSfx[i];
            sfx.timer -= deltaTime;

            if (sfx.timer <= 0)
            {
                // audio takes precedence over clip; an entry with neither set is still removed,
                // without playing anything.
                if (sfx.audio != null)
                    sfx.audio.Play();
                else if (sfx.clip != null)
                    sfx.clip.Play();

				queueSfx.RemoveAt(i);
            }
        } 
	}
	
	// Loading in Levelz
	public static void LoadSFX(AudioClip[] clips) {
	}
	
	// Loading in levelz with 3d sounds specified
	public static void LoadSFX(AudioClip[] clips, bool sound_3d) {
	}
	
	// Loading a clip without config file
	public static void LoadSFX(ref AudioClip clip) {
	}
	
	// Loading a clip without config file and we have sound3d
	public static void LoadSFX(ref AudioClip clip, bool sound_3d) {
	}

	public static void AddDelayed(CustomAudioSourceData audio_source, float delay) {
		DelayedSFX to_add = new DelayedSFX(audio_source, Vector3.zero, delay);
		queueSfx.Add(to_add);
	}
	
	public static void AddDelayed(CustomAudioClip audio_clip, float delay) {
		DelayedSFX to_add = new DelayedSFX(audio_clip, Vector3.zero, delay);
		queueSfx.Add(to_add);
	}

	public static void Clear() {
		queueSfx.Clear();
	}
	
	private AudioClip LoadClip(string clip_name, bool sound_3d) {
		AudioClip clip = new AudioClip();
		
		return clip;
	}
	
	private string GetPath(string clip_name) {
		// The config sits in an _Sfx folder next to the application's data folder, named after the
		// clip with a .conf extension.
		string path = System.IO.Directory.GetParent(Application.dataPath).ToString()
				+ "\\_Sfx\\" + clip_name + ".conf";
		return path;
	}
	
	// Save the config
	private void SaveConfig(string clip_name, bool sound_3D) {
		Hashtable data = new Hashtable();
		data.Add("sound3D", sound_3D);
		string jsonString = MiniJSON.jsonEncode(data);
		
		StreamWriter writer = new StreamWriter(GetPath(clip_name));
		writer.Write(jsonString);
		writer.Close();
	}
	
	private bool LoadConfig(string clip_name) {
		string path = GetPath(clip_name);
		// Returns false when the file is missing, has no sound3D key, or holds a value that does
		// not parse as a bool.
		bool result = false;
		
		if (File.Exists(path)) {
			StreamReader reader = new StreamReader(path);
			string jsonString = reader.ReadToEnd();
			reader.Close();
			
			Hashtable data = (Hashtable)MiniJSON.jsonDecode(jsonString);

			if (data.ContainsKey("sound3D")) {
				bool.TryParse(data["sound3D"].ToString(), out result);
			}
		}
		
		return result;
	}	
}
