/*
 * Unlocks the configured platform achievement half a second after Awake, using a coroutine so the
 * call is delayed rather than immediate.
 */
using UnityEngine;
using System.Collections;

public class UnlockAchievement : MonoBehaviour {                    

	public PlatformTools.Achievements achievement;

	void Awake(){
        StartCoroutine(UnlockWithDelay(0.5f));
	}

    IEnumerator UnlockWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        PlatformTools.Platform.UnlockAchievement(achievement);
    }
}
