/*
 * Lazily created singleton that plays background music and positional sound effects. Awake keeps
 * the first instance and removes the component of any later duplicate. The instance getter builds
 * a new GameObject with the component when none exists. Initialize takes over the music source's
 * loop flag so that Update can replay the song after a gap. Effects normally play on AudioSources
 * taken from a pool and released after the clip's length. While time is paused, they play on one
 * shared source instead. OnDestroy stops the music, removes the shared effect source, releases the
 * singleton slot and clears the pool.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour {
    public AudioSource _musicSource;
    protected AudioSource fxSource;

    public float secondsBetweenLoops = 20;

    protected bool loopMusic;
    static protected AudioManager mInstance;
    static public AudioManager instance {
        get {
            if(mInstance == null){
                // AddComponent runs Awake at once, which registers and initializes this new
                // instance before the getter returns it.
                GameObject gObj = new GameObject("AudioManager");
                mInstance = gObj.AddComponent<AudioManager>();
            }

            return mInstance;
        }
    }

    void Awake(){
        if(mInstance != null){
            // Only the duplicate component is destroyed, not its GameObject.
            Destroy(this);
            return;
        }
        
        mInstance = this;
        Initialize();
    }

    protected EntityPool audioSourcesPool;

    void Initialize(){
        if(_musicSource != null){
            // The original loop setting is saved and the native loop is turned off, so that the
            // gap between plays can be added by hand.
            loopMusic = _musicSource.loop;

            _musicSource.loop = false;
        }

        GameObject obj = new GameObject("FXAudioSource");
        obj.transform.parent = transform;
        fxSource = obj.AddComponent<AudioSource>();

        // Template object with an AudioSource, handed to EntityPool as the prefab for pooled
        // effect sources.
        GameObject pref = new GameObject();
        pref.AddComponent<AudioSource>();

        audioSourcesPool = EntityPool.GetPoolForGameObject(pref);
    }

    // The music source's own loop is off: a looping song plays again secondsBetweenLoops after it ends.
    protected float lastTimeMusicPlayed = -1;

    void Update(){
        if(!loopMusic || _musicSource == null)
            return;

        // While the song plays, the unscaled time is stamped every frame, so the gap is measured
        // from the end of playback and keeps running during a pause. For example, a song that
        // stops at 100 s with a 20 s gap restarts at 120 s. A negative stamp means the song was
        // never seen playing, so nothing starts on its own.
        if(_musicSource.isPlaying)
            lastTimeMusicPlayed = Time.unscaledTime;
        else if(lastTimeMusicPlayed >= 0 && Time.unscaledTime - lastTimeMusicPlayed >= secondsBetweenLoops)
            _musicSource.Play ();
    }

    void OnDestroy() {
        if(_musicSource != null)
            _musicSource.Stop ();
        if(fxSource != null)
            GameObject.Destroy(fxSource.gameObject);

        if(mInstance == this)
            mInstance = null;

        if(audioSourcesPool != null)
            audioSourcesPool.Clear();
    }

    public void StopMusic(){
        // Clearing loopMusic stops Update from restarting the song later.
        loopMusic = false;
        if(_musicSource != null && _musicSource.isPlaying){
            _musicSource.Stop ();
        }
    }

    public void PlayFXAtPoint(AudioClip clip, Vector3 position, float volume = 1){
        if(clip == null)
            return;

        // The pooled path schedules release at clip.length × timeScale, which would be zero while
        // paused. Paused effects therefore share one source, and each new one replaces the sound
        // playing before it.
        if(Time.timeScale == 0){
            fxSource.clip = clip;
            fxSource.transform.position = position;
            fxSource.volume = volume;
            fxSource.Play ();
        }
        else {
            GameObject obj = audioSourcesPool.Create();
            obj.transform.position = position;
            AudioSource source = obj.GetComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            // A spatialBlend of 1 makes the pooled sound fully 3D; the shared paused source keeps
            // its default 2D blend.
            source.spatialBlend = 1;
            source.Play ();
            
            // The release delay is scaled by timeScale; for example, a 2 s clip at timeScale 0.5
            // gets 1.
            audioSourcesPool.Destroy(obj, clip.length * Time.timeScale);
        }
    }

    public void PlayFXAtPointInGroup(AudioClip clip, Vector3 position, AudioMixerGroup mixerGroup){
        if(clip == null)
            return;

        if(Time.timeScale == 0){
            fxSource.clip = clip;
            fxSource.transform.position = position;

            // The mixer group stays on the shared source, so later PlayFXAtPoint calls while
            // paused also go to this group. Volume is not set here, so the shared source keeps
            // whatever volume it had last.
            fxSource.outputAudioMixerGroup = mixerGroup;

            fxSource.Play ();
        }
        else {
            GameObject obj = audioSourcesPool.Create();
            obj.transform.position = position;
            AudioSource source = obj.GetComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1;
            source.Play ();
            source.outputAudioMixerGroup = mixerGroup;
            audioSourcesPool.Destroy(obj, clip.length * Time.timeScale);
        }
    }

    public void TogglePlayAudioSource(AudioSource audioSource){
        // Unity's bool conversion also treats a destroyed AudioSource as absent.
        if(!audioSource)
            return;

        if(audioSource.isPlaying)
            audioSource.Stop();
        else
            audioSource.Play();
    }
}
