/*
 * Shows an interact prompt near this object while the player is in range and starts dialogue
 * through DialogueParser when StartInteract allows it. Start spawns the prompt and squares range,
 * and each Update compares the squared 2D player distance against that value. The prompt is hidden
 * on enable, on disable and on every screen transition through the subscribed handler.
 */
using UnityEngine;

[RequireComponent(typeof(DialogueParser))]
public class DialogueTrigger : MonoBehaviour
{
    [SerializeField]
    private AudioClip startSound;
    [SerializeField]
    public float range;
    [SerializeField]
    public bool automatic;
    [HideInInspector]
    public bool useInteractOffset;
    [HideInInspector]
    public Vector2 interactOffset;
    public bool canStart;
    bool hasTriggered;
    Transform player;
    Animator interact;
    DialogueParser dp;

    void OnEnable()
    {
        CameraMovement.onScreenTransition += HideInteract;
        HideInteract();
    }

    void Start()
    {
        interact = Instantiate(InputHandler.interactPrefab).GetComponent<Animator>();
        // The default offset puts the prompt range+1 units above the object, e.g. range 2 gives
        // (0, 3); z is dropped because interactOffset is a Vector2. This must run before range is
        // squared below.
        if(!useInteractOffset) interactOffset = new Vector3(0, range+1f, transform.position.z);
        interact.transform.position = transform.position + (Vector3)interactOffset;
        // The prompt is parented to the nearest ScreenBox ancestor, not to this object.
        interact.transform.parent = GetComponentInParent<ScreenBox>().transform;
        interact.SetBool("Hidden", true);
        interact.logWarnings =  false;
        dp = GetComponent<DialogueParser>();
        // Range is stored squared so Update can compare sqrMagnitude without a square root; range
        // 3 becomes 9, so the player must be closer than 3 units.
        range*=range;
    }

    void OnDisable()
    {
        CameraMovement.onScreenTransition -= HideInteract;
        HideInteract();
    }

    // Update is called once per frame
    void Update()
    {
        // The player is fetched lazily, on the first frame it is missing.
        if(!player) player = NewPlayer.p.transform;
        if(interact)
        {
            interact.transform.position = transform.position + (Vector3)interactOffset;
            // The rotation is reset each frame so the prompt stays upright.
            interact.transform.rotation = Quaternion.identity;
        }
        // Casting to Vector2 ignores depth, so only x and y distance count.
        bool canInteract = ((Vector2)(transform.position - player.position)).sqrMagnitude < range;
        if(canInteract && !PlayerStats.inDialogue)
        {
            //Interaction STARTS HERE!!!
            if(StartInteract()) 
            {
                interact.SetTrigger("Press");
                dp.EnterDialogue(startSound);
                hasTriggered = true;
            }
            else if(!dp.finished)
            {
                // The player is in range but not starting: the prompt shows only while the parser
                // is not finished.
                interact.SetBool("Hidden", false);
            }
            else
            {
                interact.SetBool("Hidden", true);
            }

        }
        else 
        {
            interact.SetBool("Hidden", true);
            // Leaving range clears hasTriggered so an automatic trigger can fire again on the next
            // approach; staying in range during dialogue keeps it set.
            if(!canInteract) hasTriggered = false;
            canStart = true;
        }
    }

    public void HideInteract()
    {
        if(!interact) return;
        interact.SetBool("Hidden", true);
        // Playing "Hide" at normalized time 1 jumps straight to the end of that animation.
        interact.Play("Hide", 0, 1f);
    }

    bool StartInteract()
    {
        // This consumes justExited: the assignment clears it and returns false, so the frame a
        // dialogue ends cannot start it again.
        if(dp.justExited) return dp.justExited = false;
        if(PlayerStats.inDialogue) return false;
        if(!automatic)
        {
            return InputHandler.GetButton(Button.Action, ButtonState.Down);
        }
        // Automatic mode starts once per approach, gated by hasTriggered.
        return !hasTriggered && canStart;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, range);
        if(useInteractOffset)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position+(Vector3)interactOffset, 0.25f);
        }
    }

}
