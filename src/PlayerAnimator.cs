/*
 * Drives the player's Spine skeleton from NewPlayer's state. Update picks the looping base clip on
 * track 0 (Sliding, Run, Stand, Flip or Jump) from the grounded, jumping, slippery and input
 * state. NewPlayer calls PlayAnim and HandleLanding for one-shot clips on other tracks. Spine
 * animation events become Stepper sounds, particle bursts from the StepperLibrary preset for the
 * current Stepper's type, and jump and attack audio.
 */
using UnityEngine;
using Spine;

public class PlayerAnimator : MonoBehaviour {
	private NewPlayer pb;
	private Spine.Unity.SkeletonAnimation sa;
	private float lastLand = 0;
	private LayerMask groundLayerMask;
	public float minFallHeight = 2;

	private void Start () {
		pb = GetComponent<NewPlayer>();
		sa = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		// Ground and Platform layers, used by the downward ray that measures drop height.
		groundLayerMask = (1 << LayerMask.NameToLayer("Ground")) + (1 << LayerMask.NameToLayer("Platform"));

		// Crossfade times in seconds between pairs of clips.
		sa.state.Data.SetMix("Run", "Stand", .25f);
		sa.state.Data.SetMix("Run", "Jump", .1f);
		sa.state.Data.SetMix("Stand", "Run", .1f);
		sa.state.Data.SetMix("Stand", "Jump", .1f);
		sa.state.Data.SetMix("Jump", "Y Bounce", .04f);
		sa.state.Data.SetMix("Y Bounce", "Run", 0.2f);
		sa.state.Data.SetMix("Y Bounce", "Stand", 1f);
		sa.state.Data.SetMix("Stand", "Y Bounce", 0.2f);
		sa.state.Data.SetMix("Run", "Y Bounce", .05f);

		sa.state.Event += HandleEvent;
	}

	private void HandleEvent(TrackEntry entry, Spine.Event e) {
		// Every event waits for a Stepper, including the attack sound, because the emitters and
		// step sounds come from it.
		if (!pb.step) {
			return;
		}
		if (e.Data.Name == "Footstep") {
			pb.step.AdvanceSound(Soundtype.step);
			// Gives 5–7 step particles and 1–2 poofs, since the upper bound of an int range is
			// excluded.
			StepEmit(Random.Range(5, 8));
			PoofEmit(Random.Range(1, 3));
		}
		if (e.Data.Name == "Slide") {
			SlideEmit(Random.Range(10, 15));
		}
		if (e.Data.Name == "Land") {
			pb.step.AdvanceSound(Soundtype.land);
			StepEmit(5);
			PoofEmit(3);
		}
		if (e.Data.Name == "Jump") {
			pb.step.AdvanceSound(Soundtype.jump);
			StepEmit(5);
			PoofEmit(3);
			AudioPool.PlayLoop(pb.jumpSound[Random.Range(0, pb.jumpSound.Length)], "playerJump", 0.35f, 0.35f, ignoreSave: true);
        }
		if (e.Data.Name == "Jump Trail") {
			PoofEmit(1);
		}
		if (e.Data.Name == "Attack") {
			AudioPool.PlayOneShot(pb.attackSounds[Random.Range(0, pb.attackSounds.Length)], 0.4f, 1f, false, ignoreSave: true);
        }
		if (e.Data.Name == "Clear Track 2") {
			sa.state.ClearTrack(2);
			Debug.Log("Clear track 2");
		}
	}

	private void Update () {

		sa.Skeleton.FlipX = pb.faceDir == -1;

		// Distance to the ground below, used to skip the air clip on short drops.
		RaycastHit2D rh = Physics2D.Raycast(transform.position, Vector2.down, Mathf.Infinity, groundLayerMask);

		if (pb.OnGround() && !pb.jumping && !PlayerStats.inDialogue && !pb.disabled) {
			if (pb.step && pb.step.slippery) {
				if (!sa.AnimationName.Equals("Sliding")) {
					sa.state.SetAnimation(0, "Sliding", true);
				}
			} else if (InputHandler.GetAxis(Axis.Horizontal, AxisState.State) != 0) {
				if (!sa.AnimationName.Equals("Run")) {
					sa.state.SetAnimation(0, "Run", true);
				}
			} else {
				if (!sa.AnimationName.Equals("Stand")) {
					sa.state.SetAnimation(0, "Stand", true);		
				}
				sa.state.TimeScale = 1f;
			}
		} else if (!pb.OnGround() && !pb.disabled && (pb.jumping || !rh.collider || rh.distance > minFallHeight)) {
			if (pb.step && pb.step.slippery) {
				if (!sa.AnimationName.Equals("Flip")) {
					sa.state.SetAnimation(0, "Flip", true);
				}
			} else if (!sa.AnimationName.Equals("Jump")) {
				sa.state.SetAnimation(0, "Jump", true);
			}
		} else {
            // Otherwise the current clip is left alone, except that Stand is forced during
            // dialogue or while disabled.
            if (!sa.AnimationName.Equals("Stand"))
            {
                if (PlayerStats.inDialogue || pb.disabled)
                {
                    sa.state.SetAnimation(0, "Stand", true);
                }
            }
        }
	}

	public void PlayAnim (string name, int track) {
		// Restarts only when the current animation name differs, except Y Bounce, which always
		// restarts.
		if (!sa.AnimationName.Equals(name) || name.Equals("Y Bounce")) {
			sa.state.SetAnimation(track, name, false);
		} else {
			Debug.Log("Error seems to be here.");
		}
	}

	public void HandleLanding () {
		// Plays at most one landing bounce per half second.
		if (Time.time - lastLand > .5f) {
			lastLand = Time.time;
			PlayAnim("Y Bounce", 1);
		}
	}

	private void StepEmit (int count) {
		// Relies on pb.step being set, which HandleEvent checks before any emit.
		StepperLibrary.sl.stepperPresets[pb.step.stepperType].stepEmitter.Emit(count);
	}

	private void PoofEmit (int count) {
		StepperLibrary.sl.stepperPresets[pb.step.stepperType].poofEmitter.Emit(count);
	}

	private void SlideEmit (int count) {
		StepperLibrary.sl.stepperPresets[pb.step.stepperType].slideEmitter.Emit(count);
	}
}
