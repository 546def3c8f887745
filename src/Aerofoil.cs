using UnityEngine;

/// <summary>
/// A wing section: lift (CL) and drag (CD) coefficients against the angle of attack in degrees.
/// </summary>
public class Aerofoil : MonoBehaviour {
    public AnimationCurve CL;
    public AnimationCurve CD;
}
