using UnityEngine;

//Handles the bird fluttering in its cage, and flitting around the player once freed.
public class Bird : MonoBehaviour
{
    [SerializeField] Sprite[] frames;
    int animFrame;
    [SerializeField] float animSpeed;
    [SerializeField] AudioClip gateUnlock;

    float minSpeed = 0.5f, maxSpeed = 2;
    [SerializeField] Vector2 rootOffset;
    Vector2 offset;
    Transform player;
    Transform hook;
    float minDist = 0.5f;
    float dist, speed, flip, dir;
    [SerializeField] bool free;

    public static Bird b; //Holds the first bird instance; later instances are destroyed.

    void Start()
    {
        if (!b) { b = this; }
        else { Destroy(gameObject); }
        player = GameObject.Find("Player").transform;
        rootOffset = transform.position;
        offset = rootOffset;
        // Frame changes run on a fixed timer of animSpeed seconds, independent of frame rate;
        // animSpeed must be above zero for the repeat to work.
        InvokeRepeating("Animate", 0, animSpeed);
    }

    void Update()
    {
        // Eases toward the player's facing so the bird swaps sides smoothly rather than snapping
        // when the player turns.
        flip = Mathf.Lerp(flip, player.GetComponent<NewPlayer>().faceDir, Time.deltaTime * 5);
        if (free) { Flutter(); FollowPlayer(); }
        else { CagedFlutter(); }
        if (hook) { SwingHook(); }
    }

    void Flutter() //Just some animating in the Y and X directions for some life.
    {
        offset.y = rootOffset.y + Mathf.Sin(Time.time * 3) / 1.5f;
        // flip mirrors the side offset, so with rootOffset.x at -0.75 the bird sits behind the
        // player whichever way they face.
        offset.x = flip * rootOffset.x + Mathf.Cos(Time.time * 1.15f) / 2;
    }

    void Animate() //Cycles through frames.
    {
        // Wraps back to frame 0 after the last frame; an empty frames array would make the modulo
        // divide by zero.
        animFrame = (animFrame + 1) % frames.Length;
        GetComponent<SpriteRenderer>().sprite = frames[animFrame];
    }

    void CagedFlutter() //Slightly different flutter animation to make the bird look more trapped.
    {
        offset.y = rootOffset.y + Mathf.Sin(Time.time * 3) / 6;
        // While caged the bird is placed directly in world space; only the Y wobble is applied, at
        // a quarter of the free amplitude.
        transform.position = offset;
    }

    public void FreeBird() //Releasing the bird when the key is used.
    {
        free = true;
        AudioPool.PlayOneShot(gateUnlock);
        // Unparents the first instance, so a bird nested inside a scene root survives when that
        // root is deactivated or destroyed.
        b.transform.SetParent(null);
        if (this == b) { DontDestroyOnLoad(this); }
        GetComponent<SpriteRenderer>().sortingLayerName = "Player";
        GetComponent<SpriteRenderer>().sortingOrder = 0; //So the bird appears over the player like it's riding them.
        GetComponent<DialogueParser>().enabled = false; //Disables dialogue so this is just visual.
        GetComponent<DialogueTrigger>().enabled = false;
        // Set after unparenting: from now on rootOffset is relative to the player, not the cage
        // position.
        rootOffset = new Vector2(-0.75f, 0.75f);
    }

    public void SetHook(bool enable) //Attaches/removes the hook floating around the bird.
    {
        if (enable)
        {
            hook = GameObject.Find("Insulin Graphic").transform;
            hook.GetComponent<Spine.Unity.BoneFollower>().enabled = false;
            hook.localScale *= 0.75f;
            // Parented to the first bird instance so it follows whichever bird survives.
            hook.SetParent(b.transform);
            hook.localPosition = Vector3.zero;
            hook.GetComponentInChildren<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            hook.GetComponentInChildren<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder;
        }
        else
        {
            // Assumes a hook was attached earlier; calling with false first leaves hook null.
            Destroy(hook.gameObject);
            hook = null;
        }
    }

    void FollowPlayer() //Eases towards the player, speeding up when far away.
    {
        Vector3 endPos = (Vector2)player.position + offset;
        // Squared distance, so minDist of 0.5 means roughly 0.71 world units.
        dist = ((Vector2)transform.position - (Vector2)endPos).sqrMagnitude;

        if (dist > minDist) { speed = Mathf.Lerp(speed, maxSpeed, Time.deltaTime); }
        else { speed = Mathf.Lerp(speed, minSpeed, Time.deltaTime); }

        Vector3 newPos = Vector2.Lerp(transform.position, player.position + (Vector3)offset, Time.deltaTime * speed);
        // Horizontal velocity, sign inverted; SwingHook tilts the hook by five degrees per unit of
        // it.
        dir = (transform.position.x - newPos.x) / Time.deltaTime;
        transform.position = newPos;
    }

    void SwingHook() //Animates the hook.
    {
        hook.localRotation = Quaternion.Lerp(hook.localRotation, Quaternion.Euler(0, 0, dir * 5), Time.deltaTime);
    }
}
