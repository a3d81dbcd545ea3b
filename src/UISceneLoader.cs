/*
 * Drives a loading screen that survives the scene change. LoadScene marks the loader busy, fires
 * loadEvents and starts a fade-in. OnFadeInCompleted shows a tip or loading text and starts an
 * asynchronous load. OnLevelWasLoaded then either waits for the player to press submit or starts
 * the fade-out, and OnFadeOutCompleted notifies levelLoadedListeners and destroys the loader. With
 * an animator assigned, the two fade-completion methods run only when called from outside this
 * class; without one they run at once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UISceneLoader : MonoBehaviour
{
    public delegate void LoadEvent();

    protected bool waitingForButton = false;

    public bool waitForButton = true;

    public GameObject continueObject;

    protected bool showTip = true;

    public Text tipLabel;
    public Text continueLabel;

    public string[] tipsKeys = new string[0];

    protected UserInput mUserInput;

    /// <summary>
    /// Swapping the input moves the OnKeyPressed subscription from the old object to the new one,
    /// and assigning the same object again does nothing, so the handler is never registered twice.
    /// </summary>
    protected UserInput userInput
    {
        get
        {
            return mUserInput;
        }
        set
        {
            if (mUserInput == value)
            {
                return;
            }

            if (mUserInput != null)
            {
                mUserInput.keyListeners -= OnKeyPressed;
            }

            mUserInput = value;

            if (mUserInput != null)
            {
                mUserInput.keyListeners += OnKeyPressed;
            }
        }
    }

    public Animator animator;

    public bool loadNextScene = false;

    /// <summary>
    /// When the loader as started to load
    /// </summary>
    public UnityEvent loadEvents;
    /// <summary>
    /// When the loader has loaded the scene and is finishing
    /// </summary>
    public LoadEvent levelLoadedListeners;

    protected string mSceneName = string.Empty;
    protected int sceneIndex = -1;

    public bool loading
    {
        get;
        protected set;
    }

    public bool active
    {
        get;
        protected set;
    }

    public string sceneName
    {
        get
        {
            return mSceneName;
        }
        set
        {
            mSceneName = value;
        }
    }

    public static int hashed_TR_FadeIn = Animator.StringToHash("TR_FadeIn");
    public static int hashed_TR_FadeOut = Animator.StringToHash("TR_FadeOut");

    private void Start()
    {
        active = false;

        // Keeps the loader alive across the load so OnLevelWasLoaded and the fade-out can run in
        // the new scene.
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        // Clearing the property unsubscribes OnKeyPressed, so input no longer calls into the
        // destroyed loader.
        userInput = null;
    }

    private void OnLevelWasLoaded(int level)
    {
        // Scene loads this loader did not start are ignored.
        if (!loading)
        {
            return;
        }

        loading = false;

        // The wait for a button happens only when a tip was requested; otherwise the loader fades
        // out straight away.
        if (waitForButton && showTip)
        {
            waitingForButton = true;

            PauseInGame.Pause(false);
            return;
        }

        if (animator != null)
        {
            animator.SetTrigger(hashed_TR_FadeOut);
        }
        else
        {
            OnFadeOutCompleted();
        }
    }

    /// <summary>
    /// Calls made while a load is in progress return without effect, until OnLevelWasLoaded clears
    /// the flag.
    /// </summary>
    public void LoadScene(bool showTip_ = false)
    {
        if (loading)
        {
            return;
        }

        active = true;
        loading = true;

        showTip = showTip_;

        if (continueObject != null)
        {
            continueObject.SetActive(false);
        }

        if (continueLabel != null)
        {
            continueLabel.text = Localization.Get("PRESSTOCONTINUE");
        }

        waitingForButton = false;

        loadEvents.Invoke();

        if (animator != null)
        {
            animator.SetTrigger(hashed_TR_FadeIn);
        }
        else
        {
            OnFadeInCompleted();
        }
    }

    public void LoadSpecificScene(string sceneName_, bool showTip_ = false)
    {

        if (loading)
        {
            return;
        }

        sceneName = sceneName_;

        // Turning off loadNextScene is needed because it takes priority over both the name and the
        // index.
        loadNextScene = false;

        LoadScene(showTip_);

    }

    public void LoadSpecificScene(int sceneIndex_, bool showTip_ = false)
    {

        if (loading)
        {
            return;
        }

        sceneIndex = sceneIndex_;
        // Clearing the name matters because OnFadeInCompleted prefers a non-empty name over the
        // index.
        sceneName = string.Empty;

        loadNextScene = false;

        LoadScene(showTip_);

    }

    private void Update()
    {
        if (!waitingForButton)
        {
            return;
        }

        if (UIControllerNavigable.current != null)
        {
            UIControllerNavigable.current.stopInteraction = true;
        }

        // The input is fetched each frame until UserInputManager can supply one, and the continue
        // prompt appears only once an input exists to answer it.
        if (userInput == null)
        {
            if (UserInputManager.instance != null)
            {

                userInput = UserInputManager.instance.DefaultUIUserInput();

                if (userInput != null && continueObject != null)
                {
                    this.continueObject.SetActive(true);
                }
            }
        }
        else if (continueObject != null)
        {
            this.continueObject.SetActive(true);
        }
    }

    public void OnFadeInCompleted()
    {
        if (showTip)
        {
            if (tipLabel != null)
            {
                tipLabel.text = GetRandomTip();
            }
        }
        else
        {

            if (tipLabel != null)
            {
                tipLabel.text = Localization.Get("LOADING");
            }
        }

        if (loadNextScene)
        {
            // Wraps to the first scene after the last: with 5 scenes and scene 4 loaded, index 0
            // is loaded.
            sceneIndex = (Application.loadedLevel + 1) % Application.levelCount;
        }
        else if (!string.IsNullOrEmpty(sceneName))
        {
            // A non-empty name wins over the stored index. Without a name or loadNextScene the
            // index is used, which is still -1 if no index was ever set.
            Application.LoadLevelAsync(sceneName);
            return;
        }

        Application.LoadLevelAsync(sceneIndex);
    }

    protected string GetRandomTip()
    {
        if (tipsKeys.Length == 0)
        {
            return Localization.Get("LOADING");
        }

        // Random.Range with integers excludes the upper bound, so every index from 0 to Length-1
        // can be picked.
        return Localization.Get(tipsKeys[Random.Range(0, tipsKeys.Length)]);
    }

    public void OnFadeOutCompleted()
    {
        if (levelLoadedListeners != null)
        {
            levelLoadedListeners();
        }

        active = false;
        // Destroying the object also runs OnDestroy, which drops the input subscription.
        Destroy(gameObject);
    }

    /// <summary>
    /// React to input keepressed actions
    /// </summary>
    /// <param name="actionKey"></param>
    /// <param name="keyState"></param>
    /// <param name="downTime"></param>
    protected void OnKeyPressed(ActionKeys actionKey, KeyState keyState, float downTime)
    {

        // Only the release of MenuSubmit counts, and only while waiting, so key presses during the
        // load itself are ignored.
        if (keyState == KeyState.Up)
        {
            if (actionKey == ActionKeys.MenuSubmit && waitingForButton)
            {

                waitingForButton = false;

                if (continueObject != null)
                {
                    continueObject.SetActive(false);
                }

                if (UIControllerNavigable.current != null)
                {
                    UIControllerNavigable.current.stopInteraction = false;
                }

                PauseInGame.Resume();

                if (animator != null)
                {
                    animator.SetTrigger(hashed_TR_FadeOut);
                }
                else
                {
                    OnFadeOutCompleted();
                }
            }
        }
    }
}
