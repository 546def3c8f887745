/*
 * Makes an object drift and wobble around its starting pose while spinning its rotors. At set
 * intervals it picks a new random rotation target and a new position target, then eases toward
 * each at a fixed speed.
 */
using UnityEngine;
public class RandomRotation : MonoBehaviour {
	public float randomInterval1, randomInterval2;
	public float rotationSpeed;
	public float movementSpeed;
	public Transform[] rotors;
	public Vector3[] rotationAxii;
	public float[] rotorSpeeds;
	Quaternion startRotation;
	Vector3 startPosition;
	Quaternion targetRotation;
	Vector3 targetPostion;
	float lastRandomIntTime1, lastRandomIntTime2;
	Transform thisTransform;
	void Start () {
		thisTransform=transform;
		startRotation=thisTransform.rotation;
		startPosition=thisTransform.position;
		// Starting one interval in the past makes the first Update pick targets at once.
		lastRandomIntTime1=-randomInterval1;
		lastRandomIntTime2=-randomInterval2;
	}

	int i;
	void Update () {
		for (i=0;i<rotors.Length;i++){
			rotors[i].Rotate(rotationAxii[i],Time.deltaTime*rotorSpeeds[i]);
		}

		if (Time.time>lastRandomIntTime1+randomInterval1){
			lastRandomIntTime1=Time.time;
			// The target stays within five degrees per axis of the starting rotation.
			targetRotation=startRotation*Quaternion.Euler(Random.Range(-5.0f,5.0f),Random.Range(-5.0f,5.0f),Random.Range(-5.0f,5.0f));
		}
		thisTransform.rotation=Quaternion.RotateTowards(thisTransform.rotation,targetRotation,Time.deltaTime*rotationSpeed);

		if (Time.time>lastRandomIntTime2+randomInterval2){
			lastRandomIntTime2=Time.time;
			// The new target lies exactly one unit from the starting position.
			targetPostion=startPosition+Random.onUnitSphere;
		}
		thisTransform.position=Vector3.MoveTowards(thisTransform.position,targetPostion,Time.deltaTime*movementSpeed);
	}	
}
