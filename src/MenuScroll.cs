/*
 * Moves this object along direction by an offset. While the mouse drags over scrollCollider the
 * drag sets the offset; otherwise it drifts forward at a speed eased toward maxSpeed. Between
 * maxOffset and twice maxOffset the drift is multiplied by a rising rewindSpeed. Past twice
 * maxOffset, Reset snaps back to minOffset, restoring child rigidbodies and re-parenting the cans.
 * The static scroll flag lets other components such as MenuSlider ignore input during a drag.
 */
using UnityEngine;

public class MenuScroll : MonoBehaviour {

	public Vector3 direction = Vector3.up;
	public float maxSpeed = 1.0f;
	public float startSpeed = 0.0f;
	public float startOffset = 1.0f; // [minOffset, 2 * maxOffset]
	public float minOffset = 0.0f;
	public float maxOffset = 10.0f;
	public Collider scrollCollider;

	private float offset;
	private float speed;
	private float rewindSpeed;
	private Vector3 previousPosition;
	private Vector3 startPosition;
	private Rigidbody[] rigidbodies;
	private Vector3[] startPositions;
	
	public static bool scroll;

	void Awake() {
		rewindSpeed = 1.0f;
		scroll = false;
		
		this.startPosition = transform.position;
		this.rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
		this.startPositions = new Vector3[rigidbodies.Length];
		
		// Start positions are captured before the first Reset, so each reset can place every
		// rigidbody relative to where it began.
		for(int i = 0; i < rigidbodies.Length; i++) {
			startPositions[i] = rigidbodies[i].transform.position;
		}
		
		Reset(startOffset);
	}

	void Update () {

		if (Input.GetMouseButton(0)) {
			
			/* Scroll */
			RaycastHit hit;
			if (scrollCollider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100)) {
				if(Input.GetMouseButtonDown(0)) {
					previousPosition = hit.point;
					scroll = true;
				}

				if (scroll) {
					// Only the component along direction is kept. Because magnitude is never
					// negative, the sign comes from the dot product: with direction up, a drag of
					// (0,-0.3,0) gives -0.3.
					Vector3 delta = Vector3.Scale(this.direction, (hit.point - previousPosition));
					float magnitude = delta.magnitude;
					
					if(magnitude > 0 && Vector3.Dot(direction, delta) < 0) {
						magnitude *= -1;
					}

					previousPosition = hit.point;
					offset += magnitude;
					
					// Avoids dividing by zero on a frame that took no time.
					if(Time.deltaTime > 0) {
						speed = magnitude / Time.deltaTime;
					} else {
						speed = 0f;
					}
				}
				
			}
			else {
				// Moving off the collider while held ends the drag.
				scroll = false;
			}

		}

		if(Input.GetMouseButtonUp(0)) {
			scroll = false;
		}

		if(!scroll) {
			// When |speed| exceeds maxSpeed (either sign), speed moves 20% of the way to maxSpeed
			// each frame, otherwise 4%. For example, 5 with maxSpeed 1 becomes 4.2.
			if(Mathf.Abs(speed) > this.maxSpeed) {
				speed = Mathf.Lerp(speed, this.maxSpeed, 0.2f);
			}
			else {
				speed = Mathf.Lerp(speed, this.maxSpeed, 0.04f);
			}
			offset += Time.deltaTime * speed * rewindSpeed;
		}
		
		UpdateScroll();
	}

	void OnDisable() {
		scroll = false;
	}

	private void UpdateScroll() {

		// The wrap at twice maxOffset is tested before the band above maxOffset. In that band
		// rewindSpeed climbs toward 40 and speed is held at startSpeed; below maxOffset
		// rewindSpeed relaxes back toward 1.
		if(offset > 2.0f * maxOffset) {
			Reset(this.minOffset);
		}
		else if(offset > maxOffset) {
			rewindSpeed = Mathf.Lerp(rewindSpeed, 40.0f, 0.3f);
			speed = this.startSpeed;
		}
		else {
			rewindSpeed = Mathf.Lerp(rewindSpeed, 1.0f, 0.1f);	
		}

		// Clamps backward drags and flings at minOffset and restarts the drift from startSpeed.
		if(offset < minOffset) {
			offset = this.minOffset;
			speed = this.startSpeed;
		}

		transform.position = startPosition + direction * offset;
	}
	
	public void Reset() {
		Reset(this.startOffset);
	}
	
	private void Reset(float reset_offset) {
		offset = reset_offset;
		transform.position = startPosition + direction * offset;
		
		for(int i = 0; i < rigidbodies.Length; i++) {
			Rigidbody rigidbody = rigidbodies[i];
			// Only non-kinematic bodies are moved. Kinematic is switched on around the teleport
			// and velocities are cleared so no earlier motion carries over.
			if(rigidbody && rigidbody.isKinematic == false) {
				rigidbody.isKinematic = true;
				rigidbody.transform.position = startPositions[i] + direction * offset;
				rigidbody.transform.localRotation = Quaternion.identity;
				rigidbody.isKinematic = false;
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
			}
		}
		
		// Every can is reactivated and parented back under this object so it scrolls with it
		// again.
		foreach(MenuCan can in cans) {
			can.gameObject.SetActive(true);
			can.transform.parent = transform;
		}
	}

	public MenuCan[] cans;

}
