/// <summary>
/// Supported languages, where Last follows the five real entries and so equals 5, plus the fixed
/// string keys used to look up localized text.
/// </summary>
public enum Languages
{
	English, Spanish, Français, Italian, German, Last
}

public static class LocalizationKeys
{
	public const string PLAYER = "PLAYER";
	public const string CONTROLS_KEYBOARD = "KEYBOARD";
	public const string CONTROLS_CONTROLLER = "GAMEPAD";
	public const string CONTROLS_CONTROLLER_NOT_AVAILABLE = "CONTROLS_CONTROLLER_NOT_AVAILABLE";
	public const string CONTROLS_ASK_FOR_INPUT = "CONTROLS_ASK_FOR_INPUT";
}
