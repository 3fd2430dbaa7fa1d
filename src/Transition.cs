using UnityEngine;

/// <summary>
/// Takes the player to targetPosition in targetScene. While its own scene is active, FadeLoader asks
/// it to preload the target.
/// </summary>
public class Transition : Trigger
{
    public string targetScene;
    public Vector2 targetPosition;
    public float fadeOut = 1, fadeIn = 1;
    public int priority; //Place in the preload queue; lower loads sooner.

    void Awake()
    {
        // Registered under the scene's root, which is named after the scene.
        FadeLoader.AddTransition(transform.root.name, this);
    }

    public void Preload()
    {
        FadeLoader.Preload(targetScene, priority);
    }

    protected override void Activate()
    {
        if (targetScene == FadeLoader.activeScene) { FadeLoader.fl.StartCoroutine(FadeLoader.FadeScreens(targetPosition, fadeOut)); }
        else { FadeLoader.Load(targetScene, targetPosition, fadeOut, fadeIn); }
    }
}
