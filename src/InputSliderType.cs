// Bouncing sliders spring back to the centre when let go (yaw); NonBouncing ones stay where they
// are left (thrust, flaps).
public enum InputSliderType { Bouncing, NonBouncing }
