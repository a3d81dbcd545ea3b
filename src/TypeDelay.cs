/// <summary>
/// How a delay is measured: in frames, until the end of the frame, in seconds, or in fixed updates.
/// </summary>
public enum TypeDelay
{
	Frames, EndOfFrame, Seconds, FixedUpdate
}
