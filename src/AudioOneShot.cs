/*
 * Plays one sound through AudioPool when the Trigger base calls Activate, optionally panned by
 * this object's x position, and draws its editor gizmo in dark green.
 */
using UnityEngine;

public class AudioOneShot : Trigger
{
    [SerializeField]
    private AudioClip sound;
    [SerializeField]
    private float volume;
    [SerializeField]
    private bool pan;
    [SerializeField]
    private bool useEffects = true;
    protected override void Activate()
    {
        if(pan)
        {
            // The world x position is passed as the pan input; the unpanned call passes false and
            // 0 instead.
            AudioPool.PlayOneShot(sound, volume, 1f, true, transform.position.x, useEffects);
        }
        else
        {
            AudioPool.PlayOneShot(sound, volume, 1f, false, 0f, useEffects);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 0.5f, 0f);
        base.OnDrawGizmos();
    }
}
