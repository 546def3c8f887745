/*
 * Moves the object forward at 100 units per second, steering sideways by device tilt.
 */
using UnityEngine;

public class Controller : MonoBehaviour {
	
	void Start () 
	{
		
	}
	
	void Update ()
	{
		
		transform.position += transform.forward*Time.deltaTime*100;
		
		transform.position += transform.right*Time.deltaTime*100*Input.acceleration.x;
	}
	
	
}
