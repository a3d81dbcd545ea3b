/*
 * Reads the current localization language into a Languages value and can set one by name or cycle
 * through them.
 */
using UnityEngine;

public class SelectLanguage : MonoBehaviour {
    protected Languages language;

    // Use this for initialization
    void Start() {
        language = (Languages)System.Enum.Parse(typeof(Languages), Localization.language);
    }

    public void SetLanguage(string lang) {
        Localization.language = lang;
    }

    public void CycleLanguage() {
        // Wraps back to the first value after the one just before Last.
        language = (Languages)(((int)language + 1) % (int)Languages.Last);
        Localization.language = language.ToString();
    }
}
