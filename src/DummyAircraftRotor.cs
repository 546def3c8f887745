/*
 * Spins rotorTransform every frame by rotationAxis times rotSpeed degrees per second, applied
 * ahead of its current local rotation.
 */
using UnityEngine;

public class DummyAircraftRotor : MonoBehaviour {
	public Transform rotorTransform;
	public Vector3 rotationAxis;
	public float rotSpeed;
	void Start () {
	
	}
	
	void Update () {
		rotorTransform.localRotation=Quaternion.Euler(rotationAxis*rotSpeed*Time.deltaTime)*rotorTransform.localRotation;
	}
}
