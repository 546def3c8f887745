// How the gear moves in AircraftController.UpdateLandingGear: doors then gear, or doors, gear and
// the doors closing again.
public enum LandingGearType { TwoStage, ThreeStage }
