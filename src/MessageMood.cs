/// <summary>
/// Mood of a message: normal, happy or sad.
/// </summary>
public enum MessageMood
{
	Normal, Happy, Sad
}
