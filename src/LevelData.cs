/*
 * Holds a level's starting aircraft state, its weather and day settings, and the checkpoints that
 * belong to it.
 */
using UnityEngine;

public class LevelData : MonoBehaviour {

	public Transform 		startPosition;
	public float 			startSpeedInKnts;
	public float    		startEngineThrust;
	public float    		startFlapsValue;
	public float    		startLandingGearValue;
	public bool     		startBrakeValue;
	public bool				isDay;
	public bool				isThunderStorm;
	public bool 			isFreeFly;

	public CheckPoint[] 	checkPoints;

}
