/*
 * Drives an on-screen touch slider. Each frame it raycasts every touch against the UI layer. A
 * finger that touches the first collider is captured, and that finger can keep dragging over the
 * second collider. The captured touch point, in sliderParent space, is clamped to ±swing on one
 * axis and sets the target position. The handle eases toward the target in unscaled time. GetValue
 * and SetValue map that ±swing range to 0..1.
 */
using UnityEngine;

public class InputSlider : MonoBehaviour {
	public Camera 		uiCamera;
	public Transform	sliderHolder;
	public Transform	sliderParent;
	public Collider		thisCollider1;
	public Collider		thisCollider2;
	public Collider[]	disableColliders;

	public LayerMask 	uiLayer;

	public float 				movementSpeed;
	public float 				swing;
	public InputSliderDirection sliderDirection;
	public InputSliderType 		sliderType;

	public static Vector3[] 	touchPoints;
	public static Collider[] 	touchColliders;
	public static Vector3[] 	touchPositions;
	public static int[] 		touchIds;
	public static TouchPhase[] 	touchPhases;

	[HideInInspector]
	public bool sliderEnabled = true;
	
	bool isTouchDevice;
	/// <summary>
	/// -100 marks that no finger is captured.
	/// </summary>
	int thisTouchId = -100;

	Vector3 	targetPosition;
	int i;
	float 		sliderMinLimit;
	float 		sliderMaxLimit;


	bool isMoving = false;

	void Awake () {
		targetPosition 	= Vector3.zero;
		isTouchDevice 	= true;
	}

	void Start () {
		targetPosition = sliderHolder.localPosition;
	}
	
	void Update () {
		if (sliderEnabled) {
			// These colliders are switched off only for the raycasts, so they cannot block hits on
			// the slider, and they are re-enabled after the loop.
			for (i = 0; i < disableColliders.Length; i ++) {
				disableColliders[i].enabled = false;
			}
			
			RaycastHit thisHit;
			bool isTouchingThisSlider = false;

			for (i = 0; i < Input.touches.Length; i ++) {

				TouchPhase touchPhase = Input.touches[i].phase;

				if (Physics.Raycast (uiCamera.ScreenPointToRay (Input.touches[i].position), out thisHit, Mathf.Infinity, uiLayer.value)) {
					// Only a touch that is not ending can capture the slider through the first
					// collider.
					if (thisHit.collider == thisCollider1 && touchPhase != TouchPhase.Ended && touchPhase != TouchPhase.Canceled) {
						isTouchingThisSlider = true;
						thisTouchId = Input.touches[i].fingerId;
						targetPosition = sliderParent.InverseTransformPoint (thisHit.point);

						if (sliderDirection == InputSliderDirection.Vertical) {
							targetPosition = new Vector3 (sliderHolder.localPosition.x, Mathf.Clamp (targetPosition.y, -swing, swing), sliderHolder.localPosition.z);
						}
						else if (sliderDirection == InputSliderDirection.Horizontal) {
							targetPosition = new Vector3 (Mathf.Clamp (targetPosition.x, -swing, swing), sliderHolder.localPosition.y, sliderHolder.localPosition.z);
						}
					}
					else if (thisTouchId == Input.touches[i].fingerId && thisHit.collider == thisCollider2 && (touchPhase == TouchPhase.Moved || 
					                                                                                          touchPhase == TouchPhase.Stationary)) {
						isTouchingThisSlider = true;
						targetPosition = sliderParent.InverseTransformPoint (thisHit.point);

						if (sliderDirection == InputSliderDirection.Vertical) {
							targetPosition = new Vector3 (sliderHolder.localPosition.x, Mathf.Clamp (targetPosition.y, -swing, swing), sliderHolder.localPosition.z);
						}
						else if (sliderDirection == InputSliderDirection.Horizontal) {
							targetPosition = new Vector3 (Mathf.Clamp (targetPosition.x, -swing, swing), sliderHolder.localPosition.y, sliderHolder.localPosition.z);
						}
					}
					else if (thisTouchId == Input.touches[i].fingerId) {
						isTouchingThisSlider 	= false;
						thisTouchId 			= -100;
					}
				}
				
				// A captured finger whose ray misses everything still holds the slider, and the
				// target stays where it was.
				if (Input.touches[i].fingerId == thisTouchId && touchPhase != TouchPhase.Ended && 
				    touchPhase != TouchPhase.Canceled) {
					isTouchingThisSlider = true;

				}

			}
			for (i = 0; i < disableColliders.Length; i ++) {
				disableColliders[i].enabled = true;
			}

			// Bouncing sliders spring back to the local origin, which GetValue reads as 0.5.
			if (!isTouchingThisSlider && sliderType == InputSliderType.Bouncing) {
				targetPosition = Vector3.zero;
			}

			// Unscaled time keeps the handle moving while Time.timeScale is zero.
			sliderHolder.localPosition = Vector3.MoveTowards (sliderHolder.localPosition, targetPosition, Time.unscaledDeltaTime * movementSpeed);
		}
	}

	public float GetValue () {
		if (sliderDirection == InputSliderDirection.Vertical) {
			// For example, with swing 2 and y at 1, the value is (1+2)/4 = 0.75.
			return (sliderHolder.localPosition.y + swing) / (swing * 2);
		}
		else if (sliderDirection == InputSliderDirection.Horizontal) {
			return (sliderHolder.localPosition.x + swing) / (swing * 2);
		}
		return (0);
	}

	public void SetValue (float value) {
		if (sliderDirection == InputSliderDirection.Vertical) {
			// This is the inverse of GetValue: value 0.75 with swing 2 gives 1. The other axes are
			// zeroed here, while touch input keeps them.
			targetPosition = new Vector3 (0, (2.0f * swing * value) - swing, 0);
		}
		else if (sliderDirection == InputSliderDirection.Horizontal) {
			targetPosition =  new Vector3 ((2.0f * swing * value) - swing, 0, 0);
		}
	}

	public void SetValueInstant (float value) {
		SetValue (value);
		sliderHolder.localPosition = targetPosition;
	}
	



}
