/*
 * Supplies the achievement definitions for whichever platform the Platform subsystem reports,
 * building a fresh array on every call. GetArray refuses to answer until a platform is set, then
 * switches on the current platform. Steam and the PlayerPrefs dummy get the same achievements in
 * the same order, while Google Play and every other platform get null, so callers must handle a
 * null result. Each entry pairs an internal name with a platform id, and incremental entries add a
 * target count.
 */
using PlatformTools.Internal;
using UnityEngine;

namespace PlatformTools
{
    /// <summary>
    /// Utility to store the achievements for each platform
    /// </summary>
    public static class AchievementData
    {
        /// <summary>
        /// Gets the array with the proper info depending in the current platform
        /// </summary>
        /// <returns>An array with all the achievements that are configured for each platform.
        /// The string represented is the description of each of them as defined statically in each platform</returns>
        public static Achievement[] GetArray()
        {
            // Without this check the current platform would be read before the subsystem is set
            // up; whether the error is printed depends on Log.DebugLevel.
            if (!Platform.IsPlatformSet())
            {
                Log.Error("[PlatformTools] Trying to get achievements before setting platform.");
                return null;
            }

            switch (Platform.GetCurrentPlatform())
            {
                // Google Play defines no achievements here, so callers get null just as when no
                // platform is set.
                case ExternalPlatforms.GooglePlay:
                    return null;
                case ExternalPlatforms.Steam:
                    // The four-argument entries are incremental: GIVE_ME_FIVE, for example,
                    // completes when its value reaches 100, and on Steam its progress is tied to
                    // the stat named REPOKERS. Two-argument entries are unlocked outright.
                    Achievement[] steamAchievements = new Achievement[]
                    {
                        new Achievement("REPOKER", "REPOKER"),
                        new Achievement("GIVE_ME_FIVE", 100, "GIVE_ME_FIVE", "REPOKERS"),
                        new Achievement("BIG_BANG", "BIG_BANG"),
                        new Achievement("DANGEROUS_FRIENDSHIP", 20, "DANGEROUS_FRIENDSHIP", "FRIEND_HITS"),
                        new Achievement("AREA_OF_EFFECT", "AREA_OF_EFFECT"),
                        new Achievement("LABORAL_ACCIDENT", "LABORAL_ACCIDENT"),
                        new Achievement("GRENADIER", 50, "GRENADIER", "DYNAMITES_PLACED"),
                        new Achievement("QUARRY", 50, "QUARRY", "BLOCKS_SMASHED"),
                        new Achievement("WHACKAMOLE", "WHACKAMOLE"),
                        new Achievement("BACK_TO_HOGWARTS", "BACK_TO_HOGWARTS"),
                        new Achievement("TITANFALL", "TITANFALL"),
                        new Achievement("ARACHNOPHOBIA", "ARACHNOPHOBIA"),
                        new Achievement("BLACK_HAWK", "BLACK_HAWK"),
                        new Achievement("BLACK_HAWK_M", "BLACK_HAWK_M"),
                        new Achievement("PIECE_OF_CAKE", "PIECE_OF_CAKE"),
                        new Achievement("LETS_ROCK", "LETS_ROCK"),
                        new Achievement("DAMN_IM_GOOD", "DAMN_IM_GOOD"),
                        new Achievement("TO_THE_SKY", "TO_THE_SKY"),
                        new Achievement("MULTICOLOR", "MULTICOLOR"),
                        new Achievement("NO_CHANCE", "NO_CHANCE"),
                        new Achievement("DUEL", "DUEL"),
                        new Achievement("RANDOM_FIGHTERS", 20, "RANDOM_FIGHTERS", "FRIENDS_DEFEATED_VS"),
                        new Achievement("OVER_9000", "OVER_9000"),
                        new Achievement("TAKE_THIS", "TAKE_THIS"),
                    };

                    return steamAchievements;
                case ExternalPlatforms.PlayerprefsDummy:
                    // Mirrors the Steam list entry for entry, but incremental entries pass a null
                    // stat, so their platformIncrementalStat stays null. Keep both lists in step
                    // when adding or renaming achievements.
                    Achievement[] dummyAchievements = new Achievement[]
                    {
                        new Achievement("REPOKER", "REPOKER"),
                        new Achievement("GIVE_ME_FIVE", 100, "GIVE_ME_FIVE", null),
                        new Achievement("BIG_BANG", "BIG_BANG"),
                        new Achievement("DANGEROUS_FRIENDSHIP", 20, "DANGEROUS_FRIENDSHIP", null),
                        new Achievement("AREA_OF_EFFECT", "AREA_OF_EFFECT"),
                        new Achievement("LABORAL_ACCIDENT", "LABORAL_ACCIDENT"),
                        new Achievement("GRENADIER", 50, "GRENADIER", null),
                        new Achievement("QUARRY", 50, "QUARRY", null),
                        new Achievement("WHACKAMOLE", "WHACKAMOLE"),
                        new Achievement("BACK_TO_HOGWARTS", "BACK_TO_HOGWARTS"),
                        new Achievement("TITANFALL", "TITANFALL"),
                        new Achievement("ARACHNOPHOBIA", "ARACHNOPHOBIA"),
                        new Achievement("BLACK_HAWK", "BLACK_HAWK"),
                        new Achievement("BLACK_HAWK_M", "BLACK_HAWK_M"),
                        new Achievement("PIECE_OF_CAKE", "PIECE_OF_CAKE"),
                        new Achievement("LETS_ROCK", "LETS_ROCK"),
                        new Achievement("DAMN_IM_GOOD", "DAMN_IM_GOOD"),
                        new Achievement("TO_THE_SKY", "TO_THE_SKY"),
                        new Achievement("MULTICOLOR", "MULTICOLOR"),
                        new Achievement("NO_CHANCE", "NO_CHANCE"),
                        new Achievement("DUEL", "DUEL"),
                        new Achievement("RANDOM_FIGHTERS", 20, "RANDOM_FIGHTERS", null),
                        new Achievement("OVER_9000", "OVER_9000"),
                        new Achievement("TAKE_THIS", "TAKE_THIS")
                    };

                    return dummyAchievements;
                // Any platform without a list, such as GameCenter or XboxLive, lands here and gets
                // null.
                default:
                    return null;
            }
        }
    }
}
