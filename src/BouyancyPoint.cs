/*
 * Each physics step, rays are cast straight down from 100 units above a point to find the water
 * layer, and the result drives buoyancy and splash effects. If the main point misses water, the
 * test points are tried in order, and the main point moves to the first one that hits, with its
 * forces cut to a quarter. When water is found and the aircraft has not crashed, it gets a
 * depth-scaled upward force and a torque that rolls it level, and the water particles and splash
 * sound follow speed. Otherwise the particles stop and the sound fades.
 */
using UnityEngine;

public class BouyancyPoint : MonoBehaviour 
{
		public float baseBouyancyForce;
		public float baseBouyancyTorque;
		public float waterYawMaxTorque;
		public Transform bouyancyPointTransform;
		public float waterDragCoefficient;
		public AircraftController aircraftController;
		
		public Transform aircraftTransform;
		public Rigidbody aircraftRigidbody;
		
		public PID bouyancyForcePID;
		public PID bouyancyTorquePID;
		
		public Transform[] bouyancyTestPoints;

		public float maxBouyancyDepth=1f;

		public Transform yawPoint;

		public ParticleSystem[] waterLevelParticles;
		public Transform[] waterLevelParticlesTransform;
		public int waterLevelParticleMaxEmitRate=0;
		public int waterLevelParticleMinEmitRate;

		public ParticleSystem[] sprayParticles;
		public Transform[] sprayParticlesTransforms;

		public int waterSprayParticleMaxEmitRate=0;
		public int waterSprayParticleMinEmitRate;

		public AudioSource waterSplashSound;

		/// <summary>
		/// Bit 4 set, so raycasts only hit colliders on layer 4.
		/// </summary>
		LayerMask waterLayer=1<<4;

		[HideInInspector] public bool touchingWater;
		int i;

		Vector3 startLocPos;
		
		void Start()
		{
				// Kept so each FixedUpdate can undo the move made when a test point finds water.
				startLocPos=bouyancyPointTransform.localPosition;
		}

		
		private void FixedUpdate ()
		{
				touchingWater=false;
				bouyancyPointTransform.localPosition=startLocPos;

				// The ray starts 100 units up and runs 100 units, so it only hits a surface
				// between the point and 100 above it. The depth 100 - distance is then how far the
				// point sits under water; for example, a hit distance of 99.4 gives depth 0.6.
				Vector3 origin=bouyancyPointTransform.position+Vector3.up*100;
				
				RaycastHit hit;
				
				float distance=100;
				
				Vector3 point=Vector3.zero;
				
				bool foundWaterPos=false;

				float factor=1;

				if(Physics.Raycast(origin,-Vector3.up,out hit,100,waterLayer.value))
				{
						foundWaterPos=true;
						distance=hit.distance;
						point=hit.point;
				}

				if(!foundWaterPos)
				{
						for(i=0; i<bouyancyTestPoints.Length; i++)
						{
								origin=bouyancyTestPoints[i].position+Vector3.up*100;
								if(Physics.Raycast(origin,-Vector3.up,out hit,100,waterLayer.value))
								{
										foundWaterPos=true;
										distance=hit.distance;
										point=hit.point;
										bouyancyPointTransform.position=bouyancyTestPoints[i].position;
										// A quarter factor also keeps the crash check below from
										// firing, since 0.25 is not above 0.5.
										factor=0.25f;
										break;
								}
						}
				}
				
				if(foundWaterPos && !aircraftController.crashed)
				{
						touchingWater=true;
						
						float depth=100-distance;

						// Only the main point, with factor 1, can crash the aircraft by sinking
						// past maxBouyancyDepth.
						if(depth>maxBouyancyDepth && factor>0.5f) aircraftController.AirplaneCrash();

						float lowSpeedParticlesFactor = Mathf.InverseLerp(aircraftController.takingOffSpeedInKnts,0,aircraftController.speedInKnts);
						// InverseLerp clamps, so this is 0 at rest and 1 at or above takeoff
						// speed.
						float highSpeedParticlesFactor = Mathf.InverseLerp(0,aircraftController.takingOffSpeedInKnts,aircraftController.speedInKnts);


						// Ramps from 0 at the surface to 1 at maxBouyancyDepth and stays 1 deeper;
						// depth 0.5 with max 1 gives 0.5.
						float depthFactor=Mathf.InverseLerp(0,maxBouyancyDepth,depth);
						
						float bouyancyForce=depthFactor*bouyancyForcePID.GetOutput(depth, Time.fixedDeltaTime);

						aircraftRigidbody.AddForceAtPosition(bouyancyForce*baseBouyancyForce*factor*Vector3.up,bouyancyPointTransform.position, ForceMode.Force);
				
						// The torque turns about the cross of the aircraft's up and world up,
						// rolling the aircraft back toward level. Angles of 1 degree or less are
						// skipped, where that cross product is close to zero.
						float torqueAngle=Vector3.Angle(aircraftTransform.up,(Vector3.up));
						
						if(torqueAngle>1)
						{
								Vector3 torqueAxis=Vector3.Cross(aircraftTransform.up,Vector3.up).normalized;
								float bouyancyTorque=depthFactor*bouyancyTorquePID.GetOutput(torqueAngle, Time.fixedDeltaTime);
								
								aircraftRigidbody.AddTorque(bouyancyTorque*baseBouyancyTorque*torqueAxis, ForceMode.Force);
						}

						for(i=0; i<waterLevelParticles.Length; i++)
						{
								if(!waterLevelParticles[i].isPlaying) waterLevelParticles[i].Play();

								waterLevelParticles[i].emissionRate=Mathf.Lerp(waterLevelParticleMinEmitRate,waterLevelParticleMaxEmitRate,highSpeedParticlesFactor);
								
								Vector3 currentPos = waterLevelParticlesTransform[i].position;
								// Pins each ring 0.1 above the water hit point and keeps only its
								// yaw.
								waterLevelParticlesTransform[i].position = new Vector3(currentPos.x, (point.y + 0.1f), currentPos.z);
								
								Vector3 currentRotation = waterLevelParticlesTransform[i].eulerAngles;
								waterLevelParticlesTransform[i].rotation = Quaternion.Euler(0,currentRotation.y,0);
						}

						for(i=0; i<sprayParticles.Length; i++)
						{
								if(!sprayParticles[i].isPlaying) sprayParticles[i].Play();

								// Start speed is a random 3 to 5, scaled by speed but never below
								// 0.15 of that.
								sprayParticles[i].startSpeed=UnityEngine.Random.Range(3f,5f)*Mathf.Clamp(highSpeedParticlesFactor,0.15f,1);
								sprayParticles[i].emissionRate=Mathf.Lerp(waterSprayParticleMinEmitRate,waterSprayParticleMaxEmitRate,highSpeedParticlesFactor);
						}
				}
				else
				{
						for(i=0; i<waterLevelParticles.Length; i++)
						{
								if(waterLevelParticles[i].isPlaying) waterLevelParticles[i].Stop();
						}

						for(i=0; i<sprayParticles.Length; i++)
						{
								sprayParticles[i].Stop();
						}
				}

				if(touchingWater)
				{
						if(!waterSplashSound.isPlaying) waterSplashSound.Play();

						// Each step moves the volume 10*deltaTime of the way to full; from 0.5
						// with a 0.02 step it goes to 0.6.
						waterSplashSound.volume=Mathf.Clamp01(waterSplashSound.volume+(1-waterSplashSound.volume)*Time.deltaTime*10);
				}
				else
				{
						waterSplashSound.volume=Mathf.Clamp01(waterSplashSound.volume+(0-waterSplashSound.volume)*Time.deltaTime*10);
				}

				// Pitch is 0 at rest and reaches 1 at 1.5 times takeoff speed.
				waterSplashSound.pitch= Mathf.InverseLerp(0,aircraftController.takingOffSpeedInKnts*1.5f, aircraftController.speedInKnts);
		}
		
		public void ApplyWaterYawForce(float directionFactor)
		{
				// Torque is about the aircraft's own up axis with its sign flipped, so the sign of
				// directionFactor picks the turn direction.
				aircraftController.thisRigidbody.AddTorque(waterYawMaxTorque*directionFactor*-1*aircraftController.thisTransform.up,ForceMode.Force);
		}
}
