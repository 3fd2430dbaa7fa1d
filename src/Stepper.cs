using UnityEngine;

public enum Soundtype { step, jump, land }

/// <summary>
/// Ground the player stands on. stepperType picks its preset in StepperLibrary, which gives the
/// step, jump, land and slide sounds.
/// </summary>
public class Stepper : MonoBehaviour
{
    public int stepperType;
    public bool slippery;
    public Transform jumpPoint; //Where a jump off slippery ground uses bestJump
    public Vector2 bestJump;

    public delegate void StepDelegate();
    public StepDelegate stepActions; //Run when the player lands on this

    float lastSlide = -1, slideVolume;

    void Update()
    {
        // The slide sound fades out once PlaySlideSound has not been called for a tenth of a second.
        if (lastSlide > 0 && Time.time - lastSlide > 0.1f)
        {
            AudioPool.PlayLoop(null, "slide", slideVolume, 0, 0.5f, true);
            lastSlide = -1;
        }
    }

    public void AdvanceSound(Soundtype t)
    {
        StepperLibrary.StepperObject preset = StepperLibrary.sl.stepperPresets[stepperType];
        switch (t)
        {
            case Soundtype.step:
                AudioPool.PlayOneShot(preset.RandomStepSound());
                break;
            case Soundtype.jump:
                AudioPool.PlayOneShot(preset.RandomJumpSound());
                break;
            case Soundtype.land:
                AudioPool.PlayOneShot(preset.RandomLandSound());
                break;
        }
    }

    public void TriggerStep()
    {
        if (stepActions != null) { stepActions(); }
    }

    public void PlaySlideSound(float volume)
    {
        AudioPool.PlayLoop(StepperLibrary.sl.stepperPresets[stepperType].slideSound, "slide", volume, volume, 0, true);
        slideVolume = volume;
        lastSlide = Time.time;
    }
}
