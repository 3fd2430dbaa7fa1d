/*
 * Drives the player character on top of the Attackable physics base. Each Update reads input into
 * a horizontal direction and into jump and attack requests. Each FixedUpdate turns that direction
 * into an impulse, runs the base physics, then picks up the touched Stepper and resolves landing.
 * Ground contact is smoothed over a short history of physics steps, and a slippery Stepper swaps
 * the movement limits for sliding values until they are restored from saved copies. When attacked,
 * the player gets a camera bloom pulse and a knockback, and PlayerAnimator is called for jump,
 * bounce and landing clips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class NewPlayer : Attackable {

	/// <summary>
	/// Persistent single instance: set by the first player's Start, while later copies destroy
	/// themselves.
	/// </summary>
	public static NewPlayer p;

	/// <summary>
	/// Seconds the swing box stays active; EndAttack is invoked after this delay.
	/// </summary>
	public static float swingDuration = .15f;

	public float moveSpeed = 3;
	public float jumpForce = 10;
	/// <summary>
	/// Scales the attack direction into a push impulse in Attack.
	/// </summary>
	private float attackInertia = 3;

	private PlayerAnimator anim;
	private BloomOptimized bloom;

	public bool disabled = false;
	public bool hasSword = false;
	/// <summary>
	/// Set by an up attack while airborne and cleared on landing; while it is set, attacks give no
	/// vertical push, so repeated up swings cannot climb.
	/// </summary>
	private bool attackedUpInAir = false;
	public bool jumping = false;
	/// <summary>
	/// Grounded state sampled at the start of FixedUpdate, before this step's contact is recorded;
	/// HitGround compares against it.
	/// </summary>
	private bool prevOnGround = false;
	/// <summary>
	/// Horizontal input of -1, 0 or 1, written in Update and applied as a move impulse in
	/// FixedUpdate.
	/// </summary>
	public float dir = 0;
	/// <summary>
	/// Latches while left and right are both held, so dir is reversed once rather than every frame.
	/// </summary>
	private bool flip = false;
	/// <summary>
	/// Rolling history of the last five per-step ground contacts; any true entry counts as
	/// grounded.
	/// </summary>
	public List<bool> onGroundList = new List<bool>();
	[SerializeField] public AudioClip[] jumpSound;
	[SerializeField] public AudioClip[] attackSounds;
	[SerializeField] public AudioClip[] hitSounds;

	public int faceDir = 1;
	public Stepper step = null;

	public Transform swingBox = null;
	private Vector2 swingOffset;
	public bool isAttacking = false;

	/// <summary>
	/// Seconds after iTimer during which input and attacks are ignored; half of it is also the
	/// length of the bloom pulse.
	/// </summary>
	private float iMovement = .3f;

	/// <summary>
	/// Time the bloom pulse started, or -1 when no pulse is running.
	/// </summary>
	private float cameraEffectStart = -1;
	private float startThreshold;
	private float startIntensity;
	private float endThreshold;
	private float endIntensity = 1;
	
	/// <summary>
	/// Original physics limits, copied in Start so CheckSlippery can restore them after leaving a
	/// slippery surface.
	/// </summary>
	private float mainFriction;
	private float mainMaxSpeed;
	private float mainMaxFall;
	private float mainMaxSlope;
	private float mainFullStickSlope;
	private float mainStickRange;

    public float tetherTime = 0;

    /// <summary>
    /// While set, the player counts as grounded, and jumping first detaches the player from its
    /// TestChain.
    /// </summary>
    public Transform tether = null;

    public bool HitGround()
    {
        // True only on the physics step where the player becomes grounded after not being
        // grounded.
        return (OnGround() && !prevOnGround);
    }
    public bool OnGround()
    {
        if (tether)
        {
            return true;
        } else { 
            bool onGround = false;
            for (int i = 0; i < onGroundList.Count; i++)
            {
                onGround = onGround || onGroundList[i];
            }
            return onGround;
        }
    }

	protected override void SetRaycasts () {
		AddRaycaster(Vector2.zero, Vector2.up,	 mask, false);
		AddRaycaster(Vector2.zero, Vector2.down, mask, true);
		AddRaycaster(Vector2.zero, Vector2.left, mask, false);
		AddRaycaster(Vector2.zero, Vector2.right, mask, false);
	}

	protected override void Start () {

		mainFriction 		= friction;
		mainMaxFall 		= maxFall;
		mainMaxSpeed 		= maxSpeed;
		mainMaxSlope 		= maxSlope;
		mainFullStickSlope 	= fullStickSlope;
		mainStickRange 		= stickRange;


		// Rereads the bloom start values each time FadeLoader raises onLoad; OnDestroy
		// unsubscribes.
		FadeLoader.fl.onLoad += GetBloomPresets;

		attackLayer = "Enemy";

		iDuration = .75f;

		base.Start();

		// A later copy still finishes this Start, because Destroy takes effect at the end of the
		// frame.
		if (p == null) {
			DontDestroyOnLoad(this);
			p = this;
		} else {
			Destroy(gameObject);
		}

		CreateSwingBox();

		anim = GetComponent<PlayerAnimator>();
		GameMaster.frameActivators.Add(p.transform);
	}

	private void OnDestroy () {
		FadeLoader.fl.onLoad -= GetBloomPresets;
	}

	public void GetBloomPresets () {

		bloom = CameraMovement.c.GetComponent<BloomOptimized>();

		startThreshold 	= bloom.threshold;
		startIntensity 	= bloom.intensity;

	}

	private void CreateSwingBox () {
		// Square box with sides equal to the player's box height, on the Swing layer; it is
		// parented to the player and stays hidden until Attack shows it.
		BoxCollider2D c = new GameObject("Swingbox", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
		c.size = new Vector2(box.y, box.y);
		c.gameObject.layer = LayerMask.NameToLayer("Swing");
		swingBox = c.transform;
		swingBox.position = transform.position;
		swingBox.SetParent(transform);
		swingBox.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets vertical speed in per-step units and multiplies horizontal velocity by h. For example,
	/// v = 10 with a fixedDeltaTime of 0.02 gives velocity.y = 0.2.
	/// </summary>
	public void ForceJump (float v, float h = 1) {
		jumping = true;
		velocity.y = v * Time.fixedDeltaTime;
		velocity.x *= h;
		anim.PlayAnim("Stand", 0);
		anim.PlayAnim("Jump", 0);
		anim.PlayAnim("Y Bounce", 1);
	}

	protected override void Update () {
		base.Update();

		// Falling below y = -30 puts the player 5 units above the active camera target, at the
		// same x.
		if (transform.position.y < -30) {
			Teleport(new Vector3(transform.position.x, CameraMovement.c.active.transform.position.y + 5, transform.position.z));
		}

		CheckSlippery();

		GetInput();

		if (swingBox.gameObject.activeInHierarchy) {
			swingBox.position = transform.position + (Vector3)swingOffset;
		}

		// perc runs from 0 to 1 over iMovement / 2 seconds (0.15 s at the default). sin(perc·π)
		// peaks at the end values halfway through, and the final call with 1 returns to the start
		// values.
		if (cameraEffectStart > 0) {
			float perc = (Time.time - cameraEffectStart) / (iMovement / 2);
			if (Time.time - cameraEffectStart < iMovement / 2) 			
				CamSetBloom(perc);
			else {
				CamSetBloom(1);
				cameraEffectStart = -1;
			}
		}
	}

	private void CamSetBloom (float perc) {
		bloom.intensity = Mathf.Sin(perc * Mathf.PI) * (endIntensity - startIntensity) + startIntensity;
		bloom.threshold = Mathf.Sin(perc * Mathf.PI) * (endThreshold - startThreshold) + startThreshold;
	}

	private void CheckSlippery () {
		// Grounded on slippery ground, the player slides freely: no friction, no slope sticking,
		// and speed and fall capped at 30. In the air over a slippery step, maxFall and maxSpeed
		// keep their current values, so a slide launch keeps its speed.
		if (step && step.slippery && OnGround()) {
			maxSlope 		= 0;
			maxFall 		= 30;
			maxSpeed 		= 30;
			friction 		= 0;
			fullStickSlope	= 0;
			stickRange	 	= 0;
			followSlope 	= true;
		} else {
			maxSlope 		= mainMaxSlope;
			maxFall 		= !step || !step.slippery ? mainMaxFall : maxFall;
			maxSpeed 		= !step || !step.slippery ? mainMaxSpeed : maxSpeed;
			friction 		= mainFriction;
			fullStickSlope	= mainFullStickSlope;
			stickRange	 	= mainStickRange;
			followSlope 	= false;
		}
	}

	private void GetInput () {
		bool left;
		bool right;
		bool jumpKey;
		// Left and right are also ignored while over a slippery step, so sliding cannot be
		// steered.
		if (Time.time - iTimer > iMovement) {
			left 	= InputHandler.GetAxis(Axis.Horizontal, AxisState.State) < 0 && !(step && step.slippery); 
			right 	= InputHandler.GetAxis(Axis.Horizontal, AxisState.State) > 0 && !(step && step.slippery); 
			jumpKey = InputHandler.GetButton(Button.Jump, ButtonState.Down);
		} else {
			left = false;
			right = false;
			jumpKey = false;
		}

		// With both directions held, dir is reversed once. For example, holding right (dir 1) and
		// then pressing left gives -1, so the newer key wins.
		if (!left || !right) {
			flip = false;
			dir = left ? -1 : right ? 1 : 0;
		} else {
			if (!flip) {
				flip = true;
				dir *= -1;
			}
		}

		if (PlayerStats.inDialogue) {
			dir = 0;
			jumpKey = false;
		}
		CheckPlayerJump(jumpKey);
		// While sliding, facing follows horizontal velocity; otherwise it keeps the last non-zero
		// dir.
		if (step && step.slippery) {
			faceDir = (int)Mathf.Sign(velocity.x);
		} else if (dir != 0) {
			faceDir = (int)dir;
		}

		// While moving, the attack goes along dir. Standing still, it goes straight up with
		// positive vertical input, else along faceDir. ud is only 0 or 1, so there is no downward
		// attack.
		if (hasSword && InputHandler.GetButton(Button.Attack, ButtonState.Down) && (Time.time - iTimer > iMovement) && !PlayerStats.inDialogue) {
			float upDown = InputHandler.GetAxis(Axis.Vertical, AxisState.State);
			bool isUp = upDown > 0;
			int ud = isUp ? 1 : 0;
			Vector2 av = Vector2.zero;
			if (dir == 0) {					
				if (ud == 0) {
					av.x = faceDir;
				} else {
					av.y = ud;
				}
			} else {
				av.x = dir;
			}
			Attack(av);
		}
	}

	private void CheckPlayerJump (bool jumpKey) {
		if (jumpKey && OnGround() && !jumping) {
			// If the contact normals differ by more than 45°, for example a floor and a wall, the
			// player may jump regardless of slope. Otherwise the slope angle must be under the
			// original max slope, because maxSlope is 0 while sliding.
			if (colNormals.Count > 1) {
				float maxAngleDif = 0;
				for (int i = 0; i < colNormals.Count; i++) {
					for (int j = 0; j < colNormals.Count; j++) {
						maxAngleDif = Mathf.Max(maxAngleDif, Mathf.Abs(Mathf.Atan2(colNormals[i].y, colNormals[i].x) - Mathf.Atan2(colNormals[j].y, colNormals[j].x)));
						if (maxAngleDif > Mathf.PI / 4) {
							PlayerJump();
							return;
						}
					}
				}
			}
			if (Mathf.Abs(angle) < mainMaxSlope) {
				PlayerJump();
			}
		}
	}

	private void PlayerJump () {
		if (jumping)
			return;
		jumping = true;
		if (tether) {
			tether.GetComponent<TestChain>().DetachPlayer();
			tether = null;
		}
		if (step && step.slippery) {
			// Within one unit of the Stepper's jumpPoint, bestJump replaces the normal jump: its y
			// scales jumpForce, and its x multiplies horizontal velocity.
			if (((Vector2)transform.position - (Vector2)step.jumpPoint.position).sqrMagnitude < 1) {
				ForceJump(
					step.bestJump.y * jumpForce,
					step.bestJump.x
				);
				return;
			}
		}
		// jumpForce is per second, so multiplying by fixedDeltaTime gives the velocity per physics
		// step.
		velocity.y = jumpForce * Time.fixedDeltaTime;
		anim.PlayAnim("Jump", 0);
		anim.PlayAnim("Y Bounce", 1);
	}

	protected override void TriggerAttackedCollision (PhysicsBase pb) {
		// Starts the bloom pulse that Update runs.
		cameraEffectStart = Time.time;
		if (hitSounds.Length > 0) {
			AudioPool.PlayOneShot(hitSounds[UnityEngine.Random.Range(0, hitSounds.Length)], 1, 1, false, ignoreSave: true);
		}
		EnemyBase e = pb.GetComponent<EnemyBase>();
		if (e && e.attackHitSound) {
			AudioPool.PlayOneShot(e.attackHitSound, 1, 1, false, ignoreSave: true);
		}
		// Sounds and bloom still play when kinematic; only the knockback is skipped.
		if (kinematic) {
			return;
		}
		// The direction mixes away-from-attacker, the contact normal and the attacker's motion.
		// Size is the attacker's speed clamped to 2–12 per second, then raised to at least 5
		// upward and at least 8 horizontally. A still attacker gives (±8, 5)·dt.
		Vector2 normal = ((Vector2)transform.position - (Vector2)pb.transform.position).normalized;
		Vector2 knockbackDir = normal + normalAdjust.normalized + pb.velocity.normalized;
		knockbackDir.Normalize();
		Vector2 impulse = knockbackDir * Mathf.Clamp(pb.velocity.magnitude, 2 * Time.fixedDeltaTime, 12 * Time.fixedDeltaTime);
		impulse.y = Mathf.Max(impulse.y, 5 * Time.fixedDeltaTime);
		if (Mathf.Abs(impulse.x) < 8 * Time.fixedDeltaTime) {
			impulse.x = 8 * Time.fixedDeltaTime * Mathf.Sign(knockbackDir.x);
		}
		AddImpulse(ModifyForce(impulse, pb), false);
	}

	protected override Vector2 ModifyForce(Vector2 force, PhysicsBase pb) {
		// Subtracts current and pending velocity, so that once added to them the net motion equals
		// force alone.
		return - velocity - nextPendingVelocity - pendingVelocity + force;
	}

	protected override void Recover () {
		bloom.intensity = startIntensity;
		bloom.threshold = startThreshold;
		base.Recover();
	}

	private void Attack (Vector2 av) {
		isAttacking = true;
		swingBox.gameObject.SetActive(true);
		// Places the swing box one box height along av, beside or above the player.
		swingOffset = av * box.y;
		Invoke("EndAttack", swingDuration);

		Vector2 impulse = av * Time.fixedDeltaTime * attackInertia;
		// Vertical push is dropped when grounded or after an air up attack; on slippery ground
		// there is no push at all.
		if (attackedUpInAir || OnGround()) {
			impulse = new Vector2(impulse.x, 0);
		}
		if (!step || !step.slippery) {
			AddImpulse(impulse, false);
		}

		if (!OnGround() && av == Vector2.up) {
			Debug.Log("Up attack! " + impulse + ", " + attackedUpInAir);
			attackedUpInAir = true;
		}
		if (av == Vector2.left || av == Vector2.right) {
			// Random.Range with ints excludes the upper bound, so this picks Attack1 or Attack2.
			anim.PlayAnim("Attack" + Random.Range(1, 3), 2);
		} else if (av == Vector2.up) {
			anim.PlayAnim("Attack Up", 2);
		}

	}

	private void EndAttack () {
		isAttacking = false;
		swingOffset = Vector2.zero;
		swingBox.gameObject.SetActive(false);
	}

	protected override void FixedUpdate () {
		if (disabled) {
			velocity = Vector2.zero;
			return;
		}

		// Sampled before UpdateOnGround so that HitGround can detect the transition.
		prevOnGround = OnGround();
		UpdateOnGround();
		
		AddImpulse(new Vector2(dir * Time.fixedDeltaTime * moveSpeed, 0), true);

		base.FixedUpdate();

		// step only changes on steps with a contact normal; otherwise the last Stepper is kept.
		if (normalAdjust != Vector2.zero && cols.Count > 0)
			step = cols[0].GetComponent<Stepper>();

		// Landing is resolved on the grounded transition, or when grounded while jumping and no
		// longer rising. SetOnGround fills the history so the landing holds.
		if (HitGround() || (OnGround() && jumping && velocity.y <= 0)) {
			SetOnGround(true);
			jumping = false;
			attackedUpInAir = false;
			anim.HandleLanding();
			if (step) {
				step.TriggerStep();
			}
		}

		if (OnGround() && step && step.slippery) {
			step.PlaySlideSound(Mathf.Clamp01(velocity.magnitude / 2));
		}

	}

	private void UpdateOnGround () {
		// Any contact normal with positive y counts as ground for this step.
		onGroundList.Add(normalAdjust.y > 0);
		while (onGroundList.Count > 5) {
			onGroundList.RemoveAt(0);
		}
	}

	private void SetOnGround (bool set) {
		onGroundList.Clear();
		for (int i = 0; i < 5; i++)
			onGroundList.Add(set);
	}
}
