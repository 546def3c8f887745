/*
 * Snaps a water plane to a 5000-unit grid under the aircraft, and makes an aircraft crash on
 * entering its trigger unless the touching part suits water.
 */
using UnityEngine;

public class WaterBody : MonoBehaviour {

    public Transform waterPlane;
    Vector3 previousWaterPlanePos;
    void Start() {

    }

    void Update() {
        UpdateWaterPlanes();
    }

    void UpdateWaterPlanes() {
        if (AircraftController.controller) {
            Vector3 playerPos = AircraftController.controller.thisTransform.position;
            // Integer division truncates toward zero: x = 7400 gives 1 and a plane at 5000, x =
            // -7400 gives -5000, and anything from -4999 to 4999 gives 0.
            int playerPosXS = Mathf.RoundToInt(playerPos.x) / 5000;
            int playerPosZS = Mathf.RoundToInt(playerPos.z) / 5000;
            waterPlane.localPosition = new Vector3(playerPosXS * 5000f, 0, playerPosZS * 5000f);
        }
    }

    void OnTriggerEnter(Collider collider) {
        if (collider.gameObject.layer == 9) {
            GameObject parent = collider.transform.root.gameObject;
            AircraftController aircrafCont = parent.GetComponent<AircraftController>();
            if (aircrafCont != null) {
                // Crashes when the aircraft has no bouyancyPoint, or when the touching collider is
                // tagged neither WaterCompatible nor Wheel.
                if ((aircrafCont.bouyancyPoint == null) || (!collider.gameObject.CompareTag("WaterCompatible") && !collider.gameObject.CompareTag("Wheel"))) {
                    aircrafCont.AirplaneCrash();
                }
            }
        }
    }
}
