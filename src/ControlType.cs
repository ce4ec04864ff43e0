/// <summary>
/// The three steering inputs, with fixed numbers 0 to 2.
/// </summary>
public enum ControlType
{
	Buttons = 0,
	Accelerometer = 1,
	SteeringWheel = 2
}
