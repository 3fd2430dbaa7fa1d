using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//Fader does the job of previously separate fading script and relatively complicated scene management script, as the mechanics are all intertwined.
public class FadeLoader : MonoBehaviour
{
    static Dictionary<string, GameObject> sceneGOs = new Dictionary<string, GameObject>(); //Scene name to actual scene objects.
    static Dictionary<string, List<Transition>> sceneLinks = new Dictionary<string, List<Transition>>(); //Scene GO name to transition triggers in it.
    static List<string> allLoadedScenes = new List<string>();
    static List<string> loadQueue = new List<string>();
    public static List<Trigger> SceneRefreshTriggers = new List<Trigger>(); //Triggers that refresh on scene load.
    public static List<Trigger> ScreenRefreshTriggers = new List<Trigger>(); //Triggers that refresh on screen transitions.
    public Image fader;
    public static FadeLoader fl;
    public Transform canvas;

    static string transitionToScene;
    static Vector2 transitionToCoords;
    static float fadeOutDuration, fadeInDuration, startingAlpha;
    static float start;
    public static bool isLoading;
    static bool isPreloading;
    static Coroutine preload;
    static AsyncOperation async;
    public static string activeScene;

    public delegate void OnLoadDelegate();
    public OnLoadDelegate onLoad; //Called once a fade-in finishes or a new scene is activated.
    public List<Transform> borrowedItems { get; private set; } //Items taken from the camera since they needed to be kept after a screen transition.

    void Awake()
    {
        if (fl == null) { fl = this; DontDestroyOnLoad(this); }
        else { Destroy(this.gameObject); return; }

        borrowedItems = new List<Transform>();
        if (!canvas) { canvas = transform.Find("Canvas"); }
        fader = canvas.Find("Fader").GetComponent<Image>();
        activeScene = SceneManager.GetActiveScene().name;
        if (!sceneLinks.ContainsKey(activeScene)) { sceneLinks.Add(activeScene, new List<Transition>()); }
        // Relies on each scene having a root GameObject named exactly like the scene.
        sceneGOs.Add(activeScene, GameObject.Find(activeScene));
        Invoke("InitialPreload", 0.25f); //Waits for some triggers to resiter.
    }

    void InitialPreload() { TriggerPreloads(); } //Just a start on the loading process.

    public void Start() { StartCoroutine(IntroFade()); }

    public IEnumerator IntroFade()
    {
        start = Time.time;

        while (Time.time - start < 3) //Slightly slower fading at the start so the transition to the game isn't so sudden.
        {
            fader.color = new Color(0, 0, 0, 1 - (Time.time - start) / 3);
            yield return null;
        }

        fader.color = new Color(0, 0, 0, 0);
        if (onLoad != null) { onLoad(); }
    }

    static void TriggerPreloads()
    {
        foreach (Transition t in sceneLinks[activeScene])
        {
            t.Preload(); //Tells everything that links to this scene to load the target scene.
        }
        if (!isPreloading) { preload = fl.StartCoroutine(PreloadCoroutine()); } //This is the thing that actually loads stuff.
    }

    public static void Preload(string scene, int priority) //Queuing up a scene for preload.
    {
        // A priority at or beyond the queue length simply appends; a scene may be queued more than
        // once.
        if (loadQueue.Count <= priority) { loadQueue.Add(scene); }
        else { loadQueue.Insert(priority, scene); } //Can bring to front of queue if the priority is lower.

        if (!allLoadedScenes.Contains(scene)) { allLoadedScenes.Add(scene); }
    }

    static IEnumerator PreloadCoroutine()
    {
        isPreloading = true;
        yield return new WaitForEndOfFrame(); //Waits for the end of the frame before loading.
        // A scene still loading for a stopped preload finishes first, then is bound below rather
        // than loaded twice.
        while (async != null && !async.isDone) { yield return null; }

        List<string> removeKeys = new List<string>();
        foreach (string k in sceneGOs.Keys)
        {
            // Drops preloaded scenes that are neither queued nor active, so only neighbours of the
            // current scene stay in memory.
            if (!loadQueue.Contains(k) && activeScene != k)
            {
                Destroy(sceneGOs[k]);
                removeKeys.Add(k); //Forgets any GameObjects that are unused for preloading.
            }
        }
        // Removal happens after the loop because a dictionary can't change while its keys are
        // enumerated.
        for (int i = 0; i < removeKeys.Count; i++) { sceneGOs.Remove(removeKeys[i]); }

            // Loads one scene at a time and waits for each; already loaded scenes are skipped. Loops
            // over a copy, since Preload may change the queue while a scene loads.
            foreach (string s in loadQueue.ToArray())
        {
            if (!sceneGOs.ContainsKey(s))
            {
                if (!sceneLinks.ContainsKey(s)) { sceneLinks.Add(s, new List<Transition>()); }
                async = GameObject.Find(s) ? async : SceneManager.LoadSceneAsync(s, LoadSceneMode.Additive); //Tells Unity to load the scene.
                async.allowSceneActivation = true;
                while (!async.isDone)
                {
                    yield return null; //Loading the scene (eventually).
                }
                sceneGOs.Add(s, GameObject.Find(s)); //Binds the scene to its root GameObject of the same name.
                sceneGOs[s].SetActive(false); //Kept inactive until the player transitions into it.
            }
        }
        // Replaced rather than cleared, so any Preload calls made during loading are discarded
        // along with the finished queue.
        loadQueue = new List<string>();
        isPreloading = false;
    }

    public static void AddTransition(string s, Transition t) { sceneLinks[s].Add(t); } //Defines the transition from one scene to another.

    public static void Load(string scene, Vector2 newPos, float fadeOut, float fadeIn) //Actually loading a transition.
    {
        transitionToScene = scene;
        transitionToCoords = newPos;
        fadeOutDuration = fadeOut;
        fadeInDuration = fadeIn;
        // StopAllCoroutines also ends any running preload or fade, so a second Load restarts from
        // a fresh fade-out; a stopped preload starts again, as the new target may be in its queue.
        if (isLoading) { fl.StopAllCoroutines(); if (isPreloading) { preload = fl.StartCoroutine(PreloadCoroutine()); } } //Preloading priority is canceled if the player chooses to go somewhere else.
        fl.StartCoroutine(LoadCoroutine());
    }

    //The big bad coroutine that loads stuff.
    static IEnumerator LoadCoroutine()
    {
        isLoading = true;

        CameraMovement.c.camset.disabled = true;
        NewPlayer.p.disabled = true;
        start = Time.time;
        while (Time.time - start < fadeOutDuration)
        {
            fl.fader.color = new Color(0, 0, 0, (Time.time - start) / fadeOutDuration);
            yield return null;
        }

        fl.fader.color = new Color(0, 0, 0, 1); //Screen turns black.
        yield return new WaitForSeconds(0.5f); //Small pause to mask the loading to a new scene.

        // Waits here until the target scene's GameObject exists, so a transition into a scene
        // still loading just stays black longer.
        while (!sceneGOs.ContainsKey(transitionToScene))
        {
            yield return null; //If the scene doesn't exist (eg. the trigger prompts a scene for preloading later than when the target scene would be loaded).
        }

        // Keeps the player's Z so depth sorting is unchanged.
        NewPlayer.p.Teleport(new Vector3(transitionToCoords.x, transitionToCoords.y, NewPlayer.p.transform.position.z));

        string prevScene = activeScene;
        activeScene = transitionToScene;
        sceneGOs[activeScene].SetActive(true); //Turning the next scene on while the previous should be off.
        RefreshSceneTriggers();

        CameraMovement nextCamera = sceneGOs[activeScene].GetComponentInChildren<CameraMovement>(); //Uses the new scene's camera if it has one.
        if (nextCamera) { CameraMovement.c = nextCamera; }
        if (fl.onLoad != null) { fl.onLoad(); }

        CameraMovement.c.camset.disabled = false;
        // Found by name after the new scene is activated; this assumes the previous scene root is
        // still active and uniquely named.
        GameObject.Find(prevScene).SetActive(false);
        NewPlayer.p.disabled = false;

        if (isPreloading) { fl.StopCoroutine(preload); isPreloading = false; } //The small delay normally in this coroutine can cause some odd behaviours if left alone.

        // Queues neighbours of the newly active scene while the screen fades back in.
        TriggerPreloads(); //Go load something else.

        start = Time.time;
        while (Time.time - start < fadeInDuration)
        {
            fl.fader.color = new Color(0, 0, 0, 1 - (Time.time - start) / fadeInDuration);
            yield return null;
        }

        fl.fader.color = new Color(0, 0, 0, 0); //Screen turns off.
        isLoading = false;
    }

    public static IEnumerator FadeScreens(Vector2 newPos, float fadeTime = 1, float blackTime = 0.5f)
    {
        NewPlayer.p.disabled = true;
        Camera.main.GetComponent<CameraSettings>().disabled = true;

        float screenStart = Time.time;
        while (Time.time - screenStart < fadeTime)
        {
            fl.fader.color = new Color(0, 0, 0, (Time.time - screenStart) / fadeTime);
            yield return null;
        }

        fl.fader.color = new Color(0, 0, 0, 1);
        NewPlayer.p.Teleport(new Vector3(newPos.x, newPos.y, NewPlayer.p.transform.position.z));
        // Camera is re-enabled while the screen is still black so it can settle on the new
        // position unseen.
        Camera.main.GetComponent<CameraSettings>().disabled = false;
        yield return new WaitForSeconds(blackTime);

        screenStart = Time.time;
        // Player control returns at the start of the fade-in, not after it.
        NewPlayer.p.disabled = false;
        while (Time.time - screenStart < fadeTime)
        {
            fl.fader.color = new Color(0, 0, 0, 1 - (Time.time - screenStart) / fadeTime);
            yield return null;
        }

        fl.fader.color = new Color(0, 0, 0, 0);
    }

    public void BorrowFromCamera(CameraMovement cam) //Takes objects from the camera's object to the main UI.
    {
        Transform canvas = cam.transform.Find("Canvas");
        if (canvas) //This doesn't do anything if the subject camera isn't using UI elements.
        {
            // Loops over a copy, since each move shortens the canvas's child list.
            List<Transform> items = new List<Transform>();
            foreach (Transform obj in canvas) { items.Add(obj); }
            foreach (Transform obj in items)
            {
                borrowedItems.Add(obj);
                // Keeps world position while moving under the persistent canvas so the UI stays
                // put across the transition.
                obj.SetParent(this.canvas, true);
            }
        }
    }

    public void ReturnToCamera(CameraMovement cam) //Opposite of above.
    {
        Transform canvas = cam.transform.Find("Canvas");
        if (!canvas)
        {
            if (borrowedItems.Count > 0) { Debug.LogError("Can't return objects to a camera without a canvas!"); }
            return;
        }
        // Items go back in borrow order, then the list is emptied so they aren't returned twice.
        for (int i = 0; i < borrowedItems.Count; i++)
        {
            borrowedItems[i].SetParent(canvas, true);
        }
        borrowedItems.Clear();
    }

    //Camera settings handling aren't done on scene change automatically, so this makes sure everything is as it should be.
    static void RefreshSceneTriggers()
    {
        foreach (Trigger trigger in SceneRefreshTriggers)
        {
            // Null checks skip triggers destroyed since they registered; the list empties after
            // each refresh, so triggers must register again.
            if (trigger && trigger.isVisual) { trigger.enabled = true; }
            if (trigger) { trigger.gameObject.SetActive(true); }
        }
        SceneRefreshTriggers.Clear();
    }

    public static void RefreshScreenTriggers() //Called by the camera after screen transitions.
    {
        foreach (Trigger trigger in ScreenRefreshTriggers)
        {
            if (trigger && trigger.isVisual) { trigger.enabled = true; }
            if (trigger) { trigger.gameObject.SetActive(true); }
        }
        ScreenRefreshTriggers.Clear();
    }

    public static void AddRefreshTrigger(Trigger t) //Telling the trigger what to do when change happens.
    {
        if (t.refresh == TriggerRefresh.OnSceneLoad) { SceneRefreshTriggers.Add(t); }
        else if (t.refresh == TriggerRefresh.OnScreenChange) { ScreenRefreshTriggers.Add(t); }
    }

    public static void RestartAll()
    {
        sceneGOs.Clear();
        sceneLinks.Clear();
        allLoadedScenes.Clear();
        loadQueue.Clear(); //Forgetting pretty much EVERYTHING.
        GameMaster.frameActivators.Clear();
        CameraMovement.onScreenTransition = null;
        PlayerStats.inDialogue = false;

        // Also finds objects kept with DontDestroyOnLoad, including this loader, so the singletons
        // rebuild on reload.
        GameObject[] init = GameObject.FindObjectsOfType<GameObject>();
        for (int i = 0; i < init.Length; i++) { Destroy(init[i]); } //Everything must die.

        // Build index 0; all static state was cleared above, since statics outlive scene loads.
        SceneManager.LoadScene(0); //Should reload everything active correctly.
    }
}
