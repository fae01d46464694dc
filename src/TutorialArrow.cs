/*
 * Animates an arrow whose head slides out from the origin to 1.9 times its authored local
 * position. A line drawn to the head fades in with its length and fades out after KillMe.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour {
	public GameObject ArrowHead;
	public LineRenderer Line;

	private float fade_dir = 0f;
	private float fade = 1f;
	
	private Vector3 Target;
	private float target_timer = 0.0f;
	
	void Awake() {
		Target = ArrowHead.transform.localPosition;
		ArrowHead.transform.localPosition = Vector3.zero;
	}
	
	void Update() {
		ArrowHead.transform.localPosition = Vector3.Lerp(Vector3.zero, Target*1.9f, target_timer);
		// Lerp clamps t, so the head arrives after 20 frames.
		target_timer += 0.05f;
		
		// Update line
		Line.SetPosition(1, ArrowHead.transform.localPosition);
		
		float dir_mag = (ArrowHead.transform.localPosition).magnitude;
		dir_mag = Mathf.Clamp(dir_mag, 0, 25);		
		
		Color start_color = Color.white;
		Color end_color = Color.white;
		
		end_color.a = dir_mag/25f;
		
		start_color.a = 0f;
		
		start_color.a *= fade;
		end_color.a *= fade;
		
		Line.SetColors(start_color, end_color);
		
		fade += fade_dir;
		fade = Mathf.Clamp01(fade);
	}
	
	public void KillMe() {
		// Fade reaches zero after 20 frames, and the object is destroyed after 1 * Time.timeScale
		// seconds.
		fade_dir = -0.05f;
		Destroy(this.gameObject, 1f * Time.timeScale);
	}
}
