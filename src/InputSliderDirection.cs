// The axis an InputSlider's knob moves along.
public enum InputSliderDirection { Vertical, Horizontal }
