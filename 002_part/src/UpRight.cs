using UnityEngine;

// Attempts to hold the rigidbody at its initial height
public class UpRight : MonoBehaviour {
	// Initial configuration
	public float centerY; // y value that the rigidbody will try to be held at
	public float totalMass; // Total mass of structure
	float upMagnitude; // Magitude of uprightforce
	
	void Start () {
		upMagnitude = 2.0f;
	}
	
	void Awake()
	{
		// Set initial state
	    centerY = transform.position.y;
	    // Mass sums rigidbodies in the whole hierarchy that use gravity.
	    totalMass = TotalMass(collider.transform.root); // note that mass cannot change after Awake()
	}
	
	void Update () 
	{
	}
	
	void FixedUpdate()
	{
		FixYPosition();
	}
	
	void FixYPosition()
	{	
		// Horizontal velocity is kept while vertical velocity is set directly, proportional to the
		// height error times gravity, whatever the total mass.
		Vector3 yForce = rigidbody.velocity;
		float gravity = -Physics.gravity.y;
	    // Example: 0.5 below target with gravity 9.81 gives 0.5*2*9.81, about 9.8 upward.
	    yForce.y = (centerY - transform.position.y) * upMagnitude * gravity;
	    rigidbody.velocity = yForce;
	}
	
	void ApplyUpwardForce()
	{
		float error = centerY - gameObject.transform.position.y;
		
		Vector3 upForce;
		
		if(error > 0)//If below the center 
		{
			upForce = new Vector3(0, error*upMagnitude, 0) - Physics.gravity;
		}
		else
		{
			// Above the target the gravity-cancelling lift shrinks as the error grows, so the body
			// falls back.
			upForce = -Physics.gravity/(1 + error*error*upMagnitude);
		}
		
		rigidbody.AddForce(upForce * totalMass, ForceMode.Force);
	}
	
	float TotalMass(Transform root)
    {
		float mass = 0;
		foreach( Transform child in root )
		    mass += TotalMass( child );
		
        float thisMass = 0;
		//The gravity check is a hack because gravity is only turned on for parts of the cube
        if( root.rigidbody && root.rigidbody.useGravity) // "if rigidbody != null" returns whether component exists
			thisMass = root.rigidbody.mass;
 
        return mass + thisMass;
    }
}
