/*
 * Runs one mission checkpoint: each frame it tests the player aircraft's distance, altitude, speed
 * or airport contact against a configured threshold, and it also reacts to trigger-collider enter
 * and exit. Every route ends in CheckPointTriggered, which fires only while checkPointEnabled is
 * set. When it fires, it switches the listed objects off and on and can send a message to
 * GameManager.manager. OnDrawGizmos draws the distance radius in the editor.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour {

	/// <summary>
	/// CodeControlled has no case in Update and no collider hook, so only a direct call to the
	/// public CheckPointTriggered fires it.
	/// </summary>
	public enum CheckPointType 			   {DistanceEnter, DistanceExit, ColliderEnter, ColliderExit, AltitudeEnter, 
											AltitudeExit, VelocityEnter, VelocityExit, AirportReach, CodeControlled,
											TimeTrigger};

	public enum RadarType				   {JustTarget, AllLandAirports, AllSeaPorts, AllSeaAndLandPorts, AllAirports};

	public CheckPointType 			checkPointType;
	public string 					notificationMessage;
	public string 					notificationMessageCall;
	
	public Transform				thisTransform;
	public Collider 				thisCollider;
	
	public float 	distanceTriggerValueInMt;
	public float 	altitudeReachValueInFt;
	public float 	airportReachMaxSpeedValue;
	public Transform targetAirport;
	public float 	velocityReachValue;
	public bool 	updateRadar;
	public Transform radarUpdateTransform;
	
	public GameObject[]  disableObjectsOnTrigger;
	public GameObject[]  enableObjectsOnTrigger;
	
	public bool checkPointEnabled;
	public bool checkPointTriggered;

	public float triggerTime = 1.5f;

	/// <summary>
	/// Stays true until the first TimeTrigger call, which then records the start time exactly once.
	/// </summary>
	bool        triggerFlag = true;

	float  triggerStartTime;

	
	AircraftController aircraftController;

	
	int i;
	
	void Start () {
	}
	
	void Update () {
		// The first frame only caches the shared controller, so checks start on the next frame.
		if (aircraftController == null) {
			aircraftController = AircraftController.controller;
		}
		else
		if (!checkPointTriggered && !aircraftController.crashed) {	
			switch (checkPointType) {
				case CheckPointType.DistanceEnter:
					// Squared distances avoid a square root; for a 100 m trigger, the offset's
					// squared length is compared with 10000.
					if (Vector3.SqrMagnitude (thisTransform.position - aircraftController.thisTransform.position) < distanceTriggerValueInMt * distanceTriggerValueInMt) {		
						CheckPointTriggered ();
					}
					break;			
				
				case CheckPointType.DistanceExit:
					if (Vector3.SqrMagnitude (thisTransform.position - aircraftController.thisTransform.position) > distanceTriggerValueInMt * distanceTriggerValueInMt) {
						CheckPointTriggered ();
					}
					break;			
				
				case CheckPointType.AltitudeEnter:
					if (aircraftController.altitudeInFts >= altitudeReachValueInFt) {
						CheckPointTriggered ();
					}
					break;			
		
				case CheckPointType.AltitudeExit:
					if (aircraftController.altitudeInFts < altitudeReachValueInFt) {
						CheckPointTriggered ();
					}
					break;

				case CheckPointType.AirportReach:
					if (aircraftController.contactSurface == targetAirport || 
						aircraftController.waterContactSurface == targetAirport) {
					    if (aircraftController.speedInKnts <= airportReachMaxSpeedValue) {
						    CheckPointTriggered ();
					    }
					}
					break;
				
				case CheckPointType.VelocityEnter:
					if (aircraftController.speedInKnts >= velocityReachValue) {
						CheckPointTriggered ();
					}
					break;
				
				case CheckPointType.VelocityExit:
					if (aircraftController.speedInKnts < velocityReachValue) {
						CheckPointTriggered ();
					}
					break;
				// Calls every frame; CheckPointTriggered keeps the checkpoint armed until
				// triggerTime has passed.
				case CheckPointType.TimeTrigger:				
					CheckPointTriggered ();
					break;
			}
		}
	}	
	
	void OnTriggerEnter () {
		if (!checkPointTriggered && checkPointType == CheckPointType.ColliderEnter) {		
			CheckPointTriggered ();
		}
	}
	
	void OnTriggerExit () {
		if (!checkPointTriggered && checkPointType == CheckPointType.ColliderExit) {		
			CheckPointTriggered ();
		}
	}
	
	public void CheckPointTriggered () {
		// A disabled checkpoint ignores every call, and a fired one disables itself, so effects
		// run at most once unless something re-enables it.
		if (checkPointEnabled) {		

			checkPointEnabled = false;
			checkPointTriggered = true;

			// TimeTrigger undoes the firing until more than triggerTime seconds have passed since
			// its first call, for example 1.5 s by default.
			if (checkPointType == CheckPointType.TimeTrigger) {

				checkPointEnabled = true;
				checkPointTriggered = false;

				if (triggerFlag) {
					triggerFlag = false;
					triggerStartTime = Time.time;
				}

				if (Time.time > triggerStartTime + triggerTime) {
					checkPointEnabled = false;
					checkPointTriggered = true;
				}

			}

			if (checkPointTriggered) {

				for (i = 0; i < disableObjectsOnTrigger.Length; i ++) {
					NGUITools.SetActive (disableObjectsOnTrigger[i], false);
				}
				for (i = 0; i < enableObjectsOnTrigger.Length; i ++) {
					NGUITools.SetActive (enableObjectsOnTrigger[i], true);
				}

				// A non-empty name is sent as a message to GameManager.manager, and the handler
				// runs there.
				if (notificationMessageCall != string.Empty) {
					GameManager.manager.SendMessage (notificationMessageCall);					
				}
			}
		}
		
	}
	
	public void OnDrawGizmos () {
		if (thisTransform) {
			if (checkPointType == CheckPointType.DistanceEnter || checkPointType == CheckPointType.DistanceExit) {
				// Shows red once fired and green before.
				Gizmos.color = checkPointTriggered ? Color.red : Color.green;
				Gizmos.DrawWireSphere (thisTransform.position, distanceTriggerValueInMt);
			}
		}
	}

}
