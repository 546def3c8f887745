/*
 * Moves the object along its own forward axis at movSpeed units per second.
 */
using UnityEngine;

public class UFOControl : MonoBehaviour {

    public float movSpeed;
    public Transform thisTransform;

    void Update() {
        thisTransform.position += thisTransform.forward * movSpeed * Time.deltaTime;
    }
}
