using UnityEngine;

/// <summary>
/// A simple static class to define where the scripts should spam in case of any Debbuging
/// </summary>
public static class Log
{
    /// <summary>
    /// The current debug level at which the game is being played.
    /// It will ignore debug messages higher than this level
    /// </summary>
    public static LogLevel DebugLevel = LogLevel.LogError;

    /// <summary>
    /// Where to log regular debug messages.
    /// </summary>
    public static void Debug(string message)
    {
        if ((int)DebugLevel >= (int)LogLevel.LogDebug)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    /// <summary>
    /// Where to log warnings
    /// </summary>
    public static void Warn(string message)
    {
        if ((int)DebugLevel >= (int)LogLevel.LogWarn)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }

    /// <summary>
    /// Where to log errors
    /// </summary>
    public static void Error(string message)
    {
        if ((int)DebugLevel >= (int)LogLevel.LogError)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
