/*
 * Holds an inspector-set list of other MenuNode components it links to.
 */
using UnityEngine;

public class MenuNode : MonoBehaviour {

	public MenuNode[] connectedNodes;
}
