/*
 * Flies a homing missile at a target transform, and ConfigureMissileParams must run first to aim
 * it, store the target and start its clock. Update then moves the missile forward, turns it toward
 * the target at a limited rate and scales its speed with distance. The missile explodes after ten
 * seconds, or on its first contact with a separate object hierarchy. If that object has an
 * AircraftController, the aircraft crashes too.
 */
using UnityEngine;

public class MissileControl : MonoBehaviour {

	public float movSpeed;
	public float rotSpeed;

	public Transform thisTransform;
	public Rigidbody thisRigidbody;
	public Collider thisCollider;
	public Renderer thisRenderer;

	public GameObject particleHolder;
	public GameObject explosionParticles;
	public ParticleSystem[] particles;

	bool missileLaunched;
	bool missileCrashed;

	Transform targetTransform;

	float launchTime;
	float currentMovSpeed;

	void Update () {
		if (missileLaunched&&(!missileCrashed)){
			float distToPlayer=Vector3.Magnitude(thisTransform.position-targetTransform.position);
			// InverseLerp clamps to 0..1, so speed is movSpeed within 500 units and triples beyond
			// 1000; at 750 units it is twice movSpeed.
			currentMovSpeed=Mathf.Lerp(movSpeed,movSpeed*3.0f,Mathf.InverseLerp(500.0f,1000.0f,distToPlayer));

			thisTransform.position+=thisTransform.forward*currentMovSpeed*Time.deltaTime;
			// The turn is capped at rotSpeed degrees per second, so a fast target can outturn the
			// missile.
			thisTransform.rotation=Quaternion.RotateTowards(thisTransform.rotation,Quaternion.LookRotation((targetTransform.position)-thisTransform.position),Time.deltaTime*rotSpeed);

			// Exploding sets missileCrashed, which stops this whole block on later frames.
			if (Time.time>launchTime+10.0f){
				ExplodeMissile();
			}
		}

	}

	public void ConfigureMissileParams(Transform targetTransform){
		thisTransform.rotation=Quaternion.LookRotation(targetTransform.position-thisTransform.position);
		this.targetTransform=targetTransform;
		missileLaunched=true;
		launchTime=Time.time;
	}

	void OnCollisionEnter(Collision collision){
		// The loop ends once missileCrashed is set, so a collision triggers at most one explosion.
		for (int i=0;i<collision.contacts.Length&&(!missileCrashed);i++){
			GameObject colThisGameObject=collision.contacts[i].thisCollider.gameObject.transform.root.gameObject;
			GameObject colOtherGameObject=collision.contacts[i].otherCollider.gameObject.transform.root.gameObject;

			// Contacts between colliders under the same root hierarchy are ignored.
			if (colThisGameObject.transform.root==colOtherGameObject.transform.root){
				continue;
			}

			// Swaps the pair so colOtherGameObject is the root that is not the missile.
			if (colOtherGameObject.transform.root==thisTransform||(colThisGameObject.transform.root!=thisTransform)){
				GameObject tempGO=colThisGameObject;
				colThisGameObject=colOtherGameObject;
				colOtherGameObject=tempGO;
			}
				
			AircraftController otherAircraftController=colOtherGameObject.GetComponent<AircraftController>();

			ExplodeMissile();

			if (otherAircraftController){
				otherAircraftController.AirplaneCrash();
			}
		}
	}

	void ExplodeMissile(){
		missileCrashed=true;
		NGUITools.SetActive(explosionParticles,true);
		thisRenderer.enabled=false;

		// particles must hold at least two entries; only the first two stop emitting.
		particles[0].enableEmission=false;
		particles[1].enableEmission=false;
	}
}
