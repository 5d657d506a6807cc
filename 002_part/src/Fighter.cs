/*
 * Stores a fighter's health and stats and turns hits into damage and rewards. TakeDamage lowers
 * health by damage divided by toughness and gives that fighter's FighterBrain a negative reward.
 * When the hitting object has a FighterPart, it also rewards the opponent's brain, which Start
 * finds by tag.
 */
using UnityEngine;

public class Fighter : MonoBehaviour
{
    public double health;
	public float speed;
	public float strength;
	public float toughness;
		
	private FighterBrain myBrain;
	private FighterBrain opponentsBrain;
	
    void Start()
    {
		health = 100;
		speed = 5f;
		strength = 1f;
		toughness = 1f;
		
		myBrain = gameObject.GetComponent<FighterBrain>();
	
		GameObject[] otherFighters = GameObject.FindGameObjectsWithTag("fighter");
		foreach(GameObject otherFighter in otherFighters)
		{
			// If more than one other object is tagged fighter, the last one found becomes the
			// opponent.
			if(otherFighter != gameObject) { opponentsBrain = otherFighter.GetComponent<FighterBrain>(); }
		}
    }
	
    void Update()
    {
        
    }
	
	public void TakeDamage(float impactForce, float damageMultiplier, GameObject otherObject) 
	{    		
		// Hits from objects under this fighter's own root transform are ignored.
		if(otherObject.transform.root != transform)
		{
			float damage = impactForce*damageMultiplier;
			
			if(damage != 0.0)
			{
			
    			health -= (damage)/toughness;
				
				myBrain.ChangeReward(-damage);
								
				//Check if the other object is part of the opponent, if it is add to their reward
				if(otherObject.GetComponent<FighterPart>() != null) { opponentsBrain.ChangeReward(damage); }		
			}
		}
	}
	

}
