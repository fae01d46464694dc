/*
 * Awards a bonus once per object: the first floor or ball collision latches it, and only a ball
 * contact goes on to swap the material and, for an extra ball in a single-player game, move
 * BonusScore into the score.
 */
using UnityEngine;


public class Bonus : MonoBehaviour {

	public int BonusScore = 100;
		
	
	public bool ExtraBall = false;
	public bool Matrix = false;

	public bool Plus5=false;
	public bool Minus5=false;		
	public bool Bonus2x=false;
	public bool Bonus4x=false;

	public bool TimeSlow=false;
	public bool TimeFast=false;
	public bool InstantEnd=false;	

	public bool TripleShoot=false;
	public bool FastShoot=false;		

	private bool hit = false;

	public Material switchMaterial;


	void OnCollisionEnter(Collision collision) {
		
		if(hit==false)
		{
			if (collision.gameObject.tag=="floor")			
			{																		
				// Floor contact uses up the one-shot with no bonus, so a later ball hit gives
				// nothing.
				hit =true;
			}
			
			if (collision.gameObject.tag=="ball")			
			{																		
				hit =true;
				//apply bonus
				ApplyBonus();
			}		
	    }		
	}
	
	public void ApplyBonus()
	{
		if(switchMaterial)
		{
			renderer.sharedMaterial = switchMaterial;
		}
		
		if(ExtraBall==true)
		{
			if(GameStatusSingleplayer.instance)
			{
				DynamicObject dynamicObject = this.gameObject.GetComponent<DynamicObject>();
				if(dynamicObject)
				{
					dynamicObject.score += BonusScore;
				}
				BonusScore = 0;
				++Achievements.instance.ExtraBallsCollected;
			
				GameStatusSingleplayer.instance.BonusBall();
			}
		}		
	}
	
}
