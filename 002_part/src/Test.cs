/*
 * Pushes this object's rigidbody in the x–z plane from the horizontal and vertical input axes,
 * scaled by speed, on every physics step.
 */
using UnityEngine;

public class Test : MonoBehaviour 
{
	public float speed;
	
	void Start()
	{

	}
	void Update()
	{

    }
	
	void FixedUpdate()
	{
		float moveHorizontal = Input.GetAxis("Horizontal");
        float moveVertical = Input.GetAxis("Vertical");
        Vector3 movement = new Vector3(moveHorizontal, 0.0f, moveVertical);

        rigidbody.AddForce(movement*speed);
	}
}
