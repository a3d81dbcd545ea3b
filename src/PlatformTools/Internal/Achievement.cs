/*
 * Holds one achievement's identity and progress: a name, the platform id and, for incremental
 * achievements, a target count, the current count and an optional stat name. The two properties
 * keep these consistent, so setting a positive maximum marks the achievement incremental, and
 * setting the value clamps it and flags completion.
 */
using UnityEngine;

namespace PlatformTools.Internal
{
    public class Achievement
    {
        public string name;
        public string platformAchievementId = string.Empty;

        public bool incremental = false;

        public bool achieved = false;

        public string platformIncrementalStat;

        private int m_incrementalValue = 0;
        private int m_incrementalMaxValue = 0;

        public int incrementalValue
        {
            get
            {
                return m_incrementalValue;
            }
            set
            {
                // Writes to a non-incremental achievement are dropped, so its value stays 0.
                if (incremental)
                {
                    // Completion is sticky: with a maximum of 50, setting 70 sets achieved and
                    // stores 50, and a later lower value never clears achieved.
                    if (value >= incrementalMaxValue)
                    {
                        achieved = true;
                    }

                    if (value <= incrementalMaxValue)
                    {
                        m_incrementalValue = value;
                    }
                    else
                    {
                        m_incrementalValue = incrementalMaxValue;
                    }
                }
            }
        }

        public int incrementalMaxValue
        {
            get
            {
                return m_incrementalMaxValue;
            }
            set
            {
                // Zero or negative maxima are ignored, which is why the constructor's assignment
                // of 0 simply leaves the default 0 in place.
                if (value > 0)
                {
                    incremental = true;
                    m_incrementalMaxValue = value;
                }
            }
        }

        public Achievement(string name, int incrementalMaxValue, string platformAchievementId, string platformIncrementalStat = null)
        {
            this.name = name;
            if (incrementalMaxValue > 0)
            {
                incremental = true;
                this.incrementalMaxValue = incrementalMaxValue;

                // The stat name is kept only for incremental achievements; otherwise
                // platformIncrementalStat stays null.
                if (platformIncrementalStat != null)
                {
                    this.platformIncrementalStat = platformIncrementalStat;
                }
            }
            else
            {
                incremental = false;
                this.incrementalMaxValue = 0;
            }

            this.platformAchievementId = platformAchievementId;
        }

        public Achievement(string name, string platformAchievementId)
        {
            this.name = name;
            this.incremental = false;

            this.platformAchievementId = platformAchievementId;
        }
    }
}
