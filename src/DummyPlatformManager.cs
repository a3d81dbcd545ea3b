using System;
using System.IO;
using UnityEngine;

public class DummyPlatformManager : PlatformTools.IPlatform
{
    /// <summary>
    /// Starts false and is changed only by LogIn and LogOut. UserIsLogged reports it.
    /// </summary>
    bool userLogged = false;
    /// <summary>
    /// Stays null until InitializeAchievements runs, so any achievement call made earlier throws a
    /// NullReferenceException.
    /// </summary>
    PlatformTools.Internal.Achievement[] AchievementArray;

    public virtual void InitializeAchievements()
    {
        Log.Debug("PlatformTools [Dummy]: Initializing Achievements");

        this.AchievementArray = PlatformTools.AchievementData.GetArray();
        // Restores each entry from two PlayerPrefs keys, each a fixed prefix followed by the
        // achievement name. A missing key reads as 0, so on first run every entry starts locked
        // with a count of 0.
        for (int i = this.AchievementArray.Length - 1; i >= 0; i--)
        {
            Log.Debug("PlatformTools [Dummy]: Loading achievement " + this.AchievementArray[i].name);
            // Only a stored value of exactly 1 counts as achieved.
            this.AchievementArray[i].achieved = PlayerPrefs.GetInt("AchDummyAchieved" + this.AchievementArray[i].name, 0) == 1;
            Log.Debug("PlatformTools [Dummy]: Achieved: " + this.AchievementArray[i].achieved);
            this.AchievementArray[i].incrementalValue = PlayerPrefs.GetInt("AchDummyIncCount" + this.AchievementArray[i].name, 0);
            Log.Debug("PlatformTools [Dummy]: IncrementalValue: " + this.AchievementArray[i].incrementalValue);
        }
    }

    public virtual void IncrementAchievement(PlatformTools.Achievements achievementId, int quantity = 1)
    {
        // The enum value is used directly as the array index, so the enum order must match the
        // order returned by AchievementData.GetArray.
        PlatformTools.Internal.Achievement achievement = this.AchievementArray[(int)achievementId];
        Log.Debug("PlatformTools [Dummy]: Incrementing achievement " + achievement.name + " in " + quantity + " units");
        // The count grows by quantity with no cap or threshold; for example, a stored 3 plus a
        // quantity of 2 persists 5. Reaching any count does not unlock the achievement here.
        achievement.incrementalValue += quantity;
        PlayerPrefs.SetInt("AchDummyIncCount" + achievement.name, achievement.incrementalValue);
        
        // An entry that is already achieved goes through UnlockAchievement again, which rewrites
        // its flag. The store below then keeps this method's updated count.
        if (achievement.achieved)
             this.UnlockAchievement(achievementId);

        this.AchievementArray[(int)achievementId] = achievement;
    }

    public virtual void UnlockAchievement(PlatformTools.Achievements achievementId)
    {
        PlatformTools.Internal.Achievement achievement = this.AchievementArray[(int)achievementId];
        Log.Debug("PlatformTools [Dummy]: Unlocking achievement " + achievement.name);
        // Writes the same key that InitializeAchievements reads, so the unlock survives a restart.
        PlayerPrefs.SetInt("AchDummyAchieved" + achievement.name, 1);
        achievement.achieved = true;
        this.AchievementArray[(int)achievementId] = achievement;
    }

    public virtual bool IsAchievementUnlocked(PlatformTools.Achievements achievementId)
    {
        PlatformTools.Internal.Achievement achievement = this.AchievementArray[(int)achievementId];
        Log.Debug("PlatformTools [Dummy]: Checking achievement " + achievement.name + " unlock state: " + achievement.achieved);
        return achievement.achieved;
    }

    public virtual void ShowAchievements()
    {
        Log.Debug("PlatformTools [Dummy]: ShowAchievements() not implemented.");
    }

    public virtual void ShowAllLeaderboards()
    {
        Log.Debug("PlatformTools [Dummy]: ShowAllLeaderboards() not implemented");
    }

    public virtual void ShowLeaderboard(PlatformTools.Leaderboards leaderboard)
    {
        Log.Debug("PlatformTools [Dummy]: ShowALeaderboard() not implemented");
    }

    public virtual void ReportScore(long score, PlatformTools.Leaderboards leaderboard)
    {
        Log.Debug("PlatformTools [Dummy]: ReportScore() not implemented");
    }

    public virtual void InitializeLogin()
    {
    }

    /// <summary>
    /// Always succeeds: sets the flag and passes true to the callback when one is given.
    /// </summary>
    public virtual void LogIn(Action<bool> loginCallback = null)
    {
        Log.Debug("PlatformTools [Dummy]: User logged in");
        userLogged = true;
        if (loginCallback != null)
            loginCallback(userLogged);
    }

    public virtual void LogOut()
    {
        Log.Debug("PlatformTools [Dummy]: User logged out");
        userLogged = false;
    }

    public virtual bool UserIsLogged()
    {
        Log.Debug("PlatformTools [Dummy]: Checking if user is logged");
        return userLogged;
    }

    public virtual string GetUserName()
    {
        Log.Debug("PlatformTools [Dummy]: Retrieving username");
        return "DummyUser";
    }

    public virtual string GetUserId()
    {
        Log.Debug("PlatformTools [Dummy]: Retrieving user ID");
        return "DummyId";
    }

    public virtual void LoadUserAvatar(Action<Texture2D> onAvatarLoaded)
    {
        Log.Debug("PlatformTools [Dummy]: Loading user avatar");
        // If no texture exists at this Resources path, Resources.Load returns null and the
        // callback receives null.
        Texture2D avatar = Resources.Load<Texture2D>("PlatformTools/DummyAvatar");
        onAvatarLoaded(avatar);
    }


    public virtual void WriteSaveGame(string filename, byte[] data, TimeSpan timePlayed, Action<bool> callback = null)
    {
        Log.Debug("PlatformTools [Dummy]: Writing save game " + filename);
        // The filename is used as the file path as-is, and timePlayed is not used. An exception
        // from the write propagates before the callback runs; otherwise the callback gets true.
        File.WriteAllBytes(filename, data);
        if (callback != null)
            callback(true);
    }

    public virtual void ReadSaveGame(string filename, Action<bool, byte[]> callback)
    {
        Log.Debug("PlatformTools [Dummy]: Reading save game " + filename);
        // Any read failure, such as a missing file, is turned into a false result with an empty
        // array instead of an exception.
        try
        {
            byte[] save = File.ReadAllBytes(filename);
            callback(true, save);
        }
        catch
        {
            callback(false, new byte[0]);
        }
    }

    public virtual void InitializeOnlineListener(PlatformTools.IOnlinePlatformListener listener)
    {
        Log.Debug("PlatformTools [Dummy]: Function not implemented");
    }

    public virtual void ResetOnlineListener()
    {
        Log.Debug("PlatformTools [Dummy]: Function not implemented");
    }

    public virtual void QuickMatch(PlatformTools.OnlineRoomProperties roomProperties, ulong ExclusiveBitMask)
    {
        Log.Debug("PlatformTools [Dummy]: Function not implemented");
    }

    public virtual void Disconnect()
    {
        Log.Debug("PlatformTools [Dummy]: Function not implemented");
    }

    public virtual void SendData(bool reliable, string participantId, byte[] data)
    {
        Log.Debug("PlatformTools [Dummy]: Function not implemented");
    }

    public virtual void BroadcastData(bool reliable, byte[] data)
    {
        Log.Debug("PlatformTools [Dummy]: Function not implemented");
    }

    /// <summary>
    /// Like the other online members, this only logs. The query members return false, an empty
    /// array or an empty string, so callers always receive a non-null value.
    /// </summary>
    public virtual bool IsRoomConnected()
    {
        Log.Debug("PlatformTools [Dummy]: Function not implemented");
        return false;
    }

    public virtual string[] GetConnectedParticipants()
    {
        Log.Debug("PlatformTools [Dummy]: Function not implemented");
        return new string[0];
    }

    public virtual string GetParticipantUserName(string participantId)
    {
        Log.Debug("PlatformTools [Dummy]: Function not implemented");
        return string.Empty;
    }

    public virtual string GetSelfParticipantId()
    {
        Log.Debug("PlatformTools [Dummy]: Function not implemented");
        return string.Empty;
    }

} // class
