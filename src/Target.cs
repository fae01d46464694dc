/*
 * Breakable object that reacts to ball collisions in three tiers. The tier depends on how far from
 * its centre the ball strikes in the XY plane and on whether the ball is a powershot. Awake hides
 * the child rigidbody pieces and the optional broken version. A close powershot hit later
 * reactivates the pieces, reparents them to the LevelSpawner and blasts them apart; weaker hits
 * only report damage and spawn an emitter. Once switchBroken is shown, further ball collisions are
 * ignored.
 */
using UnityEngine;

public class Target : DynamicObject {

	bool hit = false;
    public int scoreMin;
	
	// Splitting
	public bool desintegrate = true;
	public float explosionForce = 500f;
	/// <summary>
	/// Rigidbody pieces found under Elements, or under this object when Elements is unset. Each
	/// piece needs a MeshCollider and a MeshFilter for PrepareColliders.
	/// </summary>
	private Rigidbody[] elements;
	private Shadow[] shadows;
	
	// Emitters
	public GameObject Emitter1;
	public GameObject Emitter2;
	public GameObject Emitter3;
	public GameObject Emitter4;
	
	// Elements
	public GameObject Elements;
	public GameObject switchBroken;

	// Misc
	public bool randomRotation;
	bool was_hit = false;
	
	// Platform limits
	private float kill_me_y = -15f;

	private bool ninja_target;
	private bool tasma_target;
	
	// Thresholds for smashing
	public float radius1 = 1.4f;
	public float radius2 = 0.9f;
	
	void Awake() {
		GameObject elements_object = gameObject;
		
		if(Elements)
			elements_object = Elements;
		
		elements = elements_object.GetComponentsInChildren<Rigidbody>();
		
		// If destructable
		if (switchBroken)
			switchBroken.SetActive (false);
		
		// Pieces stay kinematic and inactive until a shattering hit.
		for(int i=0; i!= elements.Length; i++) {
			elements[i].isKinematic = true;
			elements[i].gameObject.SetActive(false);
		}
		
		shadows = elements_object.GetComponentsInChildren<Shadow>();		
		for(int i=0; i != shadows.Length; i++) {
			// Only shadows on descendants are hidden; the elements root keeps its own shadow.
			if(shadows[i].gameObject != elements_object) 	
				shadows[i].shad.renderer.enabled = false;
		}

		if (randomRotation) {
			// Tilts by a random angle between -10 and 10 degrees about the view axis.
			transform.Rotate (Vector3.forward, (Random.value-0.5f)*20f);
		}
	}
	
	public void PrepareColliders() {
		for(int i=0; i != elements.Length; i++) { 
			MeshCollider collider = elements[i].GetComponent<MeshCollider>();
			collider.enabled = true;
			collider.sharedMesh = elements[i].gameObject.GetComponent<MeshFilter>().sharedMesh;
		}
	}

	// Smashy smashy
	void OnCollisionEnter(Collision collision) {
		float 	distance;
		Vector3	start, end;
		bool	explode = false;

        if ((!switchBroken || !switchBroken.gameObject.activeSelf) && collision.gameObject.tag == "ball")
        {
			// Originally hit radius existed to reduce physics
			// calculations for the island (blocks will break
			// after like ~5 seconds in the air, even if hit) -
			// It seems that it's better for GameCenter and for
			// the gameplay to keep a precise hit radius, 
			// calculate hits even when the blocks are far away
			// and allow for slower impact forces (which will
			// stop blocks from exploding prematurely)
			start = transform.position;
			end	  = collision.contacts[0].point;
			start.z = 0;
			end.z   = 0;
			
			// z is zeroed on both points so the contact's depth does not count toward the
			// distance.
			distance = Vector3.Distance(start, end);

            Ball ball_comp = (Ball)collision.gameObject.GetComponent(typeof(Ball));

            // Worked tiers with radius1 1.4 and radius2 0.9: a normal ball at 1.6 reports 3, a
            // normal ball at 0.5 reports 2, a powershot at 1.6 reports 2, and a powershot at 0.5
            // with desintegrate on shatters and reports 1. Only powershots can shatter, and only
            // normal balls reach this outer tier.
            if (distance >= radius1 && !ball_comp.IsPowershot())
            {
                // Damage1
				GameStatusSingleplayer.instance.TargetHit(3);
				was_hit = true;
                hit = true;
				
				// An outer hit hands the whole target to physics.
				rigidbody.isKinematic = false;

				// Emitter
				if(Emitter3) {
					GameObject _effect = LevelSpawner.instance.SpawnObject(Emitter3);
					// Effects are placed 4 units toward negative z from the contact point.
					_effect.transform.position = collision.contacts[0].point - (Vector3.forward * 4f);
				}

			} else if (!desintegrate || distance >= radius2 || !ball_comp.IsPowershot()) {
				hit = true;
				was_hit = true;
				// Damage2
				GameStatusSingleplayer.instance.TargetHit(2);
			    hit = true;
				
				// Emitter
				if(Emitter2) {
					GameObject _effect = LevelSpawner.instance.SpawnObject(Emitter2);
					_effect.transform.position = collision.contacts[0].point - (Vector3.forward * 4f);
				}

			} else {
				hit = true;
				velocity = Vector3.zero;
				was_hit = true;

				kill_me_y = -30;
				
				// Pieces
				GameStatusSingleplayer.instance.TargetHit(1);
				PrepareColliders();
				hit = true;
				for(int i=0; i != elements.Length; i++) { 
					// Reparenting to the spawner detaches the pieces, so they no longer follow
					// this target's transform.
					elements[i].transform.parent = LevelSpawner.instance.transform;
					
					// Activate
					elements[i].gameObject.SetActive(true);
					elements[i].isKinematic = false;
					elements[i].rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
					elements[i].rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
					
                    // The force acts within radius 6 around the target centre, with no upward
                    // modifier.
                    elements[i].rigidbody.AddExplosionForce(explosionForce, transform.position, 6f, 0);
					
				}
				explode = true;
				
				// Emitter
				if(Emitter1) {
					GameObject _effect = LevelSpawner.instance.SpawnObject(Emitter1);
					_effect.transform.position = collision.contacts[0].point - (Vector3.forward * 4f);
				}
			}
			
			
			if(explode && switchBroken) {
				// Hide
				gameObject.renderer.enabled = false;
				switchBroken.SetActive(true);
				// Both colliders must be BoxColliders or these casts throw; the intact collider
				// takes on the broken version's extents.
				BoxCollider source = (BoxCollider)collider;
				BoxCollider target = (BoxCollider)(switchBroken.collider);
				source.extents = target.extents;
				collider.enabled = true;
			}
		}
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, radius1);
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(transform.position, radius2);
	}
}
