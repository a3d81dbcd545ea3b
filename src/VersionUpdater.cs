/*
 * Runs update events for the build's version when BuildVersionNumbering reports that an update is
 * needed, and otherwise fires noUpdateNeededEvents. A coroutine walks eventsByVersion in array
 * order and invokes each entry whose version is not newer than the current build, waiting one
 * frame after each. It then notifies updateCompleteListeners and completedEvents.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Loader of particular scrips or methods in the engine depending in the version we are running.
/// It cannot cover patches
/// </summary>
public class VersionUpdater : MonoBehaviour
{
    public delegate void UpdateEvent();

    [System.Serializable]
    public struct VersionToEvents
    {
        public int version;
        public int majorRevision;
        public int minorRevision;

        public UnityEvent events;
    }

    public UpdateEvent updateCompleteListeners;

    public VersionToEvents[] eventsByVersion = new VersionToEvents[0];

    public UnityEvent completedEvents;
    public UnityEvent noUpdateNeededEvents;

    private void Start()
    {
        StartCoroutine(StartUpdate());
    }

    protected IEnumerator StartUpdate()
    {
        if (!BuildVersionNumbering.needsUpdate)
        {
            noUpdateNeededEvents.Invoke();
            yield break;
        }

        int version = BuildVersionNumbering.version;
        int majorRevision = BuildVersionNumbering.majorRevision;
        int minorRevision = BuildVersionNumbering.minorRevision;

        for (int i = 0; i < eventsByVersion.Length; ++i)
        {
            VersionToEvents eventsInVersion = eventsByVersion[i];

            // Entries are compared by version, then major, then minor revision: on build 1.2.3,
            // entries 1.3.0 and 1.2.4 are skipped, while 1.2.3 and 0.9.9 run.
            if (eventsInVersion.version > version)
            {
                continue;
            }

            if (eventsInVersion.version == version && eventsInVersion.majorRevision > majorRevision)
            {
                continue;
            }

            if (eventsInVersion.version == version && eventsInVersion.majorRevision == majorRevision && eventsInVersion.minorRevision > minorRevision)
            {
                continue;
            }

            eventsInVersion.events.Invoke();
            // Yielding spreads the invoked entries over frames, one per frame.
            yield return null;
        }

        if (updateCompleteListeners != null)
        {
            updateCompleteListeners();
        }

        completedEvents.Invoke();
    }
}
