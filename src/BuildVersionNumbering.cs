/*
 * The version of this build (version.majorRevision.minorRevision, raised for each release) and
 * whether this install has yet to run the updates for it: needsUpdate is true the first time it is
 * asked after a build different from the last one recorded in PlayerPrefs, and asking records
 * this build, so VersionUpdater runs its update events once per new build.
 */
using UnityEngine;

public static class BuildVersionNumbering
{
	public const int version = 1;
	public const int majorRevision = 0;
	public const int minorRevision = 0;

	const string LAST_BUILD_KEY = "LastBuildVersion";

	public static bool needsUpdate
	{
		get
		{
			string build = version + "." + majorRevision + "." + minorRevision;
			if (PlayerPrefs.GetString(LAST_BUILD_KEY, string.Empty) == build)
			{
				return false;
			}

			PlayerPrefs.SetString(LAST_BUILD_KEY, build);
			PlayerPrefs.Save();
			return true;
		}
	}
}
