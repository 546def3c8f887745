using UnityEngine;

/// <summary>
/// Holds scene references for one airport; it has no behaviour of its own.
/// </summary>
public class Airport : MonoBehaviour {
	
	public Transform thisTransform;
	public Transform runwayMeshTransform;
	public GameObject airportMesh;
	public Transform airportMeshTransform;
	public ParticleSystem[] runwayLights;
}
