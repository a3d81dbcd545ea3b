/// <summary>
/// Logging levels ordered by value, from 0 (disabled) to 3 (debug).
/// </summary>
public enum LogLevel
{
  LogDisabled = 0,
  LogError = 1,
  LogWarn = 2,
  LogDebug = 3
}
