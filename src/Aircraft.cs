using UnityEngine;

/// <summary>
/// The aircraft's camera points. The game camera (CameraControl) sits on the chosen point; the
/// camera button steps to the next one, wrapping round. Index AircraftController.CameraType.cockPit
/// is the cockpit view.
/// </summary>
public class Aircraft : MonoBehaviour {
    public Transform[] AircraftCameras;

    private int cameraType;

    public int GetCameraType ()
    {
        return cameraType;
    }

    public void UpdateCameraType (int newCameraType)
    {
        cameraType = newCameraType;
        CameraControl cameraControl = CameraControl.control;
        if (cameraControl)
        {
            bool inCockpit = cameraType == AircraftController.CameraType.cockPit;
            cameraControl.worldCamera.cullingMask = inCockpit ? cameraControl.cockPitCulling.value : cameraControl.nonCockPitCulling.value;
            if (cameraControl.cockPitCamera) cameraControl.cockPitCamera.enabled = inCockpit;
            FollowCameraPoint();
        }
    }

    void Update ()
    {
        // The request lives for one frame: GameManager (or StagingManager) clears it in LateUpdate.
        if (AircraftController.controller && AircraftController.controller.changeCamera) UpdateCameraType((cameraType + 1) % AircraftCameras.Length);
        else if (CameraControl.control) FollowCameraPoint();
    }

    // The camera is placed on the point every frame rather than parented to it, so it stays in
    // its own scene when the aircraft is kept across a load; CameraControl's terrain lift in
    // LateUpdate comes after this.
    void FollowCameraPoint ()
    {
        Transform cameraTransform = CameraControl.control.thisTransform;
        cameraTransform.position = AircraftCameras[cameraType].position;
        cameraTransform.rotation = AircraftCameras[cameraType].rotation;
    }
}
