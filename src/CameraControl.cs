/*
 * Keeps the non-cockpit camera above geometry on cameraLayer after other updates. When the camera
 * is inside or above that geometry, it sphere-casts down from 500 units up and lifts the camera to
 * where the sphere first touched.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour 
{
		public Transform thisTransform;
		public Camera worldCamera;
		public Camera cockPitCamera;
		public LayerMask cockPitCulling;
		public LayerMask nonCockPitCulling;
		public LayerMask defaultCulling;
		public GameObject rainStormEffect;
		public static CameraControl control;
		public LayerMask cameraLayer;

		private AircraftController controller;
		private float distanceCheck = 500;
		
		private void Awake()
		{
				// Exposed as a static so other code can reach this camera.
				control=this;
		}
		
		void LateUpdate () 
		{
				if(controller == null)
				{
					controller = AircraftController.controller;
				}

				if(controller != null && controller.airCraft.GetCameraType()!=AircraftController.CameraType.cockPit)
				{
					if(Physics.CheckSphere(thisTransform.position,2.5f, cameraLayer.value) || Physics.Raycast(thisTransform.position+Vector3.up*distanceCheck,-Vector3.up,distanceCheck, cameraLayer.value))
					{
						Vector3 orig=thisTransform.position+Vector3.up*distanceCheck;
						RaycastHit hit;

						if(Physics.SphereCast(orig,2.5f,-Vector3.up,out hit, distanceCheck, cameraLayer.value))
						{
							// The rise is 500 minus the hit distance, which sets the camera at the
							// center of the 2.5 sphere where it met the surface.
							thisTransform.position += (distanceCheck-hit.distance)*Vector3.up;
						}
					}
				}
		}
}
