/*
 * Places the pause panel. In classic mode the plate starts 1.27 units higher, and an optional
 * startDelay drops the panel in from y 4 to 0 once loading ends. Update eases the local y toward
 * the target, and fading in starts the camera blur.
 */
using UnityEngine;

public class GuiPause : MonoBehaviour
{
	public GameObject pivot;
	public GameObject plate;
    public float startDelay;

    private float targetPositionY;
	
	public float blurSpeed = 1.0f;
	
	#region MONOBEHAVIOUR
	
	void Awake()
	{
        if(plate && GameStatusSingleplayer.gameMode == GameMode.Classic)
        {
            pivot.SetActive(false);
    		plate.SetActive(false);
    		// Pivot and plate stay inactive while the plate is moved, then are reactivated.
    		Vector3 pos = plate.transform.position;
    		pos.y += 1.27f;
    		plate.transform.position = pos;
    		plate.SetActive(true);
    		pivot.SetActive(true);
        }
	}
	
	// Use this for initialization
	void Start () {	    
	    Vector3 position = transform.position;

        // With a delay, the panel is placed at the hidden height with the shown height as its
        // target, so it drops in once the delay runs out.
        if (startDelay > 0f)
        {
            HideQuick();

            position.y = targetPositionY;
            transform.position = position;

            ShowQuick();
        }
        else
            targetPositionY = position.y;
	}
	
	// Update is called once per frame
	void Update () {	    
        if (startDelay > 0)
        {
            // The delay counts down only while no level is loading.
            if (GameStatusSingleplayer.isLoading == false)
                startDelay -= Time.deltaTime;
            return;
        }

        float deltaY = this.targetPositionY - this.transform.localPosition.y;
        // Each frame closes 10% of the remaining gap to the target height.
        if (Mathf.Abs(deltaY) > float.Epsilon)
        {
            Vector3 positionY = transform.localPosition;
            positionY.y = Mathf.Lerp(positionY.y, targetPositionY, 0.1f);

            transform.localPosition = positionY;
        }
	}
	
	void OnFadeIn()
	{
		CameraControl.instance.StartBlur(blurSpeed);
	}
	
	void OnFadeOut()
	{
	}

	#endregion

    public void HideQuick()
    {
        targetPositionY = +4;
    }

    public void ShowQuick()
    {
        targetPositionY = 0;
    }
}
