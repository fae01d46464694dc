/*
 * Binds the joints as the bones of this object's skinned mesh and grows its local bounds by 0.4
 * along Y, which is 0.2 in each direction.
 */
using UnityEngine;

public class GuiWire : MonoBehaviour
{
	public Transform[] joints;
	
	// Use this for initialization
	void Start () 
	{
		SkinnedMeshRenderer smr = gameObject.GetComponent<SkinnedMeshRenderer>();
		
		if(smr)
		{
			smr.bones = joints;
			
			Bounds bounds = smr.localBounds;
			bounds.Expand(new Vector3(0,0.4f,0));
			smr.localBounds = bounds;
		}
	}
}
