/*
 * Trigger that banks the pending score of each DynamicObject entering it. It optionally spawns a
 * popup showing the value, adds score2x through GameStatusSingleplayer, then zeroes score2x so the
 * same object adds nothing on a later entry.
 */
using UnityEngine;

public class TrashCan : MonoBehaviour {	
	public bool hideTrashCan = false;
	public GameObject scorePopup;
	public int starsRequired = 45;
	public bool showScore = true;
	
    void Start () 
	{
		// Starts inactive, so something else must enable it before it collects anything.
		gameObject.SetActive(false);
    }

    void OnTriggerEnter(Collider collider)
    {
        DynamicObject dynObj = (DynamicObject)collider.gameObject.GetComponent(typeof(DynamicObject));

        if (dynObj && GameStatusSingleplayer.instance)
        {
            Vector3 position = dynObj.transform.position;
            position.y = 0;
            position.z = 0;

            // Zero scores get no popup; positive scores are shown with a plus, and negative ones
            // keep ToString's minus.
            if (scorePopup && dynObj.score2x != 0)
            {
                GameObject popupObj = LevelSpawner.instance.SpawnObject(scorePopup, position, Quaternion.identity);
				if(showScore) {
	                TextMesh popupText = popupObj.GetComponent<TextMesh>();
	                if (popupText)
	                {
	                    if (dynObj.score2x > 0)
	                    {
	                        popupText.text = "+" + dynObj.score2x.ToString();
	                    }
	                    else
	                    {
	                        popupText.text = dynObj.score2x.ToString();
	                    }
	                }
				}
            }

            GameStatusSingleplayer.instance.AddScore(dynObj.score2x);

            dynObj.score2x = 0;
        }
    }
}
