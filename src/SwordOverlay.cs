/*
 * Shows a full-screen white overlay and an optional icon, then waits for a button press to hide
 * them again. FadeIn enables this component, marks the player as in dialogue and starts a
 * one-second fade-in. Update plays the sound at the halfway point, waits for Action, Jump or
 * Attack, and then fades out over 0.75 seconds. When the fade-out ends it destroys the icon,
 * clears both flags and disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwordOverlay : MonoBehaviour
{
    private bool fadedIn,fadeOut;
    [SerializeField]
    public Image overlay;
    [SerializeField]
    private AudioClip activateSound;
    [SerializeField]
    public Sprite icon;
    [SerializeField]
    private Vector2 iconPos;
    [SerializeField]
    private float iconScale;
    /// <summary>
    /// This flag is static, so it is shared by every instance; it is true from FadeIn until a
    /// fade-out completes.
    /// </summary>
    public static bool overlayActive = false;
    float fadeInDuration = 1f;
    float fadeOutDuration = 0.75f;
    /// <summary>
    /// A value of -1 means no fade has started, which keeps Update's fade-in branch idle.
    /// </summary>
    float fadeStart = -1f;
    Image spawnedIcon;
    bool hasPlayedSound;
    
    // Use this for initialization
    public void Start ()
    {
       // The overlay is looked up by name under the FadeLoader canvas, replacing any inspector
       // value.
       overlay = FadeLoader.fl.canvas.Find("Overlay").GetComponent<Image>();   
    }
    
    public void FadeIn()
    {
        // The component is enabled so Update runs; the end of the fade-out disables it again.
        enabled = true;
        fadeOut = false;
        fadedIn = false;
        hasPlayedSound = false;
        // While this is true, DialogueTrigger will not start a dialogue.
        PlayerStats.inDialogue = true;
        overlayActive = true;
        if(icon)
        {
            spawnedIcon = new GameObject("tempIcon", typeof(Image)).GetComponent<Image>();
            spawnedIcon.sprite = icon;
            spawnedIcon.rectTransform.SetParent(FadeLoader.fl.canvas, false);
            spawnedIcon.rectTransform.localPosition = iconPos;
            spawnedIcon.rectTransform.localScale = Vector3.one*iconScale;
            // The icon starts transparent, and Update copies the overlay's alpha onto it.
            spawnedIcon.color = new Color(1f, 1f, 1f, 0f);
        }
        overlay.gameObject.SetActive(true);
        overlay.color = new Color(1f, 1f, 1f, 0f);
        fadeStart = Time.time;
    }

    // Update is called once per frame
    public void Update ()
    {
        if(fadeOut)
        {
            // For example, 0.375 s into the fade-out p is 0.5, giving alpha 0.5.
            float p = (Time.time - fadeStart)/fadeOutDuration;
            overlay.color = new Color(1f, 1f, 1f, 1f-p);
            if(spawnedIcon) spawnedIcon.color = overlay.color;
            if(p >= 1f)
            {
                // The alpha is snapped to 0 because p can overshoot 1.
                overlay.color = new Color(1f, 1f, 1f, 0f);
                if(spawnedIcon) Destroy(spawnedIcon.gameObject);
                overlay.gameObject.SetActive(false);
                overlayActive = false;
                PlayerStats.inDialogue = false;
                enabled = false;
            }
        }
        // fadeStart is reused by the fade-out, but fadedIn is already true by then, so this branch
        // does not run again.
        if(fadeStart > -1f && !fadedIn)
        {
            float p = (Time.time - fadeStart)/fadeInDuration;
            overlay.color = new Color(1f, 1f, 1f, p);
            if(spawnedIcon) spawnedIcon.color = overlay.color;
            if(activateSound)
            {
                // With the one-second duration, the sound plays about 0.5 s after FadeIn, and
                // hasPlayedSound limits it to once per FadeIn.
                if(p >= 0.5 && !hasPlayedSound)
                {
                    AudioPool.PlayOneShot(activateSound, 1f, 1f, false, 0f, true);
                    hasPlayedSound = true;
                }
            }
            if(p >= 1f)
            {
                overlay.color = Color.white;
                if(spawnedIcon) spawnedIcon.color = Color.white;
                fadedIn = true;
            }
        }
        if(fadedIn)
        {
            if(InputHandler.GetButton(Button.Action, ButtonState.Down) || InputHandler.GetButton(Button.Jump,ButtonState.Down)
            || InputHandler.GetButton(Button.Attack, ButtonState.Down))
            {
                // The guard stops repeated presses during the fade-out from restarting its timer.
                if(!fadeOut)
                {
                    fadeOut = true;
                    fadeStart = Time.time;
                }
            }
        }
    }
}
