using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base class for enemies (non-static breakables)
/// - Override CreateProbes() to adjust size/shape of enemy probes
/// - Override CheckProbes() to adjust behavior when facing different obstacles
/// - Override Attack() and CheckAttack() to create custom behavior when attacking
/// - Override ApplyMovement() to adjust core movement scheme
/// </summary>
public class EnemyBase : Breakable {

	/// <summary>
	/// Probe options for movement checking
	/// </summary>
	protected class Probe {
		public enum Type { Up, Down, Left, Right, Attack }

		public Raycaster raycaster;
		public Type type;
		public bool inverted;

		public Probe(Type t, Raycaster r, bool invert = false) {
			type = t;
			raycaster = r;
			inverted = invert;
		}

		public bool CheckProbe() {
			bool hit;

			Vector2 pos = raycaster.parent.position;
			Collider2D check = raycaster.Raycast(pos + raycaster.mainOrigin, raycaster.mainDirection, 0).collider;

			// Check for player collision if attacking
			if (type == Type.Attack && check) {
				// With the Player layer in the mask, an attack probe can hit scenery first; that
				// counts as no hit, so walls block line of sight.
				hit = check.gameObject.layer == LayerMask.NameToLayer("Player");
			} else {	// Otherwise, just check for collision
				hit = check != null;
			}

			if (inverted) {
				return !hit;
			}

			return hit;
		}
	}

	//The audio clip played when an enemy hits you with its attack
	public AudioClip attackHitSound;

	// Settings
	public float movementSpeed = 5;		// Speed of movement
	public float activateRange = 12;	// Distance at which enemy will begin testing probes
	public Animator anim;				// Enemy animator

	// Attacking
	public bool isAttacking;			// Leave public for easy subclass communication
	public float attackStart;			// Leave public for easy subclass communication

	// Probes
	private List<Probe> probes = new List<Probe>();			// Raycasters used to trigger actions
	private bool[] probeTriggers = new bool[5];     //Enumerated results of each probe

	// Inputs
	protected Vector2 currentInput = Vector2.zero;		// Based on probe results
	protected Vector2 prevInput = Vector2.zero;     //The previous current input

	// Timing
	protected float attackReadyTime = 1.0f;		// Time from attack detection until attack (delay to allow player escape)

	// Internal Use
	protected NewPlayer player;		// Quick access to the player object

	protected override void Start() {
		base.Start();

		anim = GetComponent<Animator>();
		player = NewPlayer.p;
		// Squared once here so FixedUpdate can compare against sqrMagnitude without a square root;
		// after Start the field holds range squared, e.g. 12 becomes 144.
		activateRange *= activateRange;
		CreateProbes();
	}

	/// <summary>
	/// Creates probes on initial instantiation; used to create a variety of action probes
	/// </summary>
	protected virtual void CreateProbes() {
		AddProbe(Vector2.zero, new Vector2(-2, -1), Probe.Type.Left, false, 3);
		AddProbe(Vector2.zero, new Vector2(2, -1), Probe.Type.Right, false, 3);
		AddProbe(Vector2.zero, Vector2.down, Probe.Type.Down, false, 0.25f);	// Must have short distance to prevent flickering when vertically moving toward player
		AddProbe(Vector2.zero, Vector2.up, Probe.Type.Up);
		AddProbe(Vector2.zero, Vector2.left, Probe.Type.Attack, false, 5);
		AddProbe(Vector2.zero, Vector2.right, Probe.Type.Attack, false, 5);
	}

	/// <summary>
	/// Used to add a probe to the list of probes
	/// </summary>
	/// <param name="origin">Position offset from 0,0 start position</param>
	/// <param name="direction">Direction to send the probe</param>
	/// <param name="type">The probe's assigned type</param>
	/// <param name="invert">Pass true to indicate the probe result should be inverted (true becomes false)</param>
	/// <param name="length">If non-zero, adds an amount to the length of the probe</param>
	protected void AddProbe(Vector2 origin, Vector2 direction, Probe.Type type, bool invert = false, float length = 0) {
		// Only attack probes add the Player layer to the mask, so movement probes never treat the
		// player as an obstacle.
		LayerMask probeMask = type == Probe.Type.Attack ? mask | (1 << LayerMask.NameToLayer("Player")) : mask;
		bool isGround = type == Probe.Type.Down;
		Probe newProbe = new Probe (type, new Raycaster(), invert);

		newProbe.raycaster.Init(probeMask, origin + boxOffset, direction, box, transform);
		newProbe.raycaster.SetAsGround(isGround);

		if (length > 0) {
			newProbe.raycaster.distance += length;
		}

		probes.Add(newProbe);
	}

	/// <summary>
	/// Sets enemy back to invulnerable state
	/// </summary>
	/// <param name="pb">The collision-causing physics object (player)</param>
	protected override void BreakObject(PhysicsBase pb) {
		base.BreakObject(pb);
		// Moving the whole hierarchy to Default takes the enemy and its children out of their
		// original collision layer after breaking.
		SetLayer("Default", gameObject);
	}

	/// <summary>
	/// Recursive function for changing layers
	/// </summary>
	/// <param name="layer">The layer to which we're setting the object</param>
	/// <param name="go">The current GameObject we are testing</param>
	private void SetLayer(string layer, GameObject go) {
		int index = LayerMask.NameToLayer(layer);
		go.layer = index;
		for (int i = 0; i < go.transform.childCount; i++) {
			SetLayer(layer, go.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Monobehavior that occurs every frame, updates animator and player location
	/// </summary>
	protected override void Update() {
		if (anim) {
			anim.SetBool("Moving", currentInput.x != 0);
		}
		if (!player) {
			player = NewPlayer.p;
		}

		base.Update();
	}

	/// <summary>
	/// Monobehavior that occurs every fixed frame. Calculates probes and if the player is within range of enabling the enemy, applies movement
	/// </summary>
	protected override void FixedUpdate() {
		// Saved before any early return so prevInput always reflects the last fixed step, even
		// when the player is missing.
		prevInput = currentInput;
		if (!player) {
			return;
		}

		// Both sides are squared distances; activateRange was squared in Start.
		if (((Vector2)player.transform.position - (Vector2)transform.position).sqrMagnitude < activateRange) {
			CheckProbes();
			ApplyMovement();
		} else {
			currentInput = Vector2.zero;
		}

		// Applied after ApplyMovement, so this zeroes input only for the next step and the charge
		// impulse still lands once.
		if (isAttacking) {
			currentInput = Vector2.zero;
		}
		base.FixedUpdate();
	}

	/// <summary>
	/// Checks the Probe objects and calls the function of each positive trigger.
	/// </summary>
	protected virtual void CheckProbes() {
		// Seed values make the aggregation work: Up/Down/Left/Right start true and are ANDed, so
		// one failing probe of a type clears it, while Attack starts false and is ORed, so one hit
		// sets it.
		probeTriggers = new bool[5] {true, true, true, true, false};
		for (int i = 0; i < probes.Count; i++) {
			if (probes[i].type == Probe.Type.Attack) {
				// Relies on the enum order Up, Down, Left, Right, Attack matching indices 0 to 4
				// of this array.
				probeTriggers[(int)probes[i].type] = probes[i].CheckProbe() || probeTriggers[(int)probes[i].type];		// Attack is positive only on any successes
			} else {
				probeTriggers[(int)probes[i].type] = probes[i].CheckProbe() && probeTriggers[(int)probes[i].type];		// Other triggers require all probes of the same type to be positive
			}
		}

        //Call each result's function
		if (probeTriggers[0]) {		// Up
			TriggerUp();
		}
		if (probeTriggers[1]) {		// Down
			TriggerDown();
		}
		if (probeTriggers[2]) {		// Left
			TriggerLeft();
		}
		if (probeTriggers[3]) {		// Right
			TriggerRight();
		}
		if (probeTriggers[4]) {		// Attack
			TriggerAttack();
		}
	}

	/// <summary>
	/// Check individual probe state
	/// </summary>
	/// <returns>The probe's state</returns>
	/// <param name="type">Probe to check</param>
	protected bool GetProbe(Probe.Type type) {
		return probeTriggers[(int)type];
	}

    /// <summary>
    /// Used by subclasses to modify the value of a probe
    /// </summary>
    /// <param name="type">The type of probe</param>
    /// <param name="value">The new value</param>
	protected void SetProbe(Probe.Type type, bool value) {
		probeTriggers[(int)type] = value;
	}

	/// <summary>
	/// When enemy is hit, cancel the attack
	/// </summary>
	/// <param name="pb">The touching/hitting physics object, or null if not physics</param>
	protected override void GetHit(PhysicsBase pb) {
		if (isAttacking) {
			isAttacking = false;
			// Stops a pending WaitForAttack so the interrupted attack does not fire later.
			StopAllCoroutines();
		}

		base.GetHit(pb);
	}

	/// <summary>
	/// Overridable; usually movement that will occur when the probe detects ascension
	/// </summary>
	protected virtual void TriggerUp() {
		
	}

	/// <summary>
	/// Overridable; usually movement that will occur when the probe detects falling
	/// </summary>
	protected virtual void TriggerDown() {
        //Cancel attack if nothing's being touched below for long enough
		if (isAttacking && Time.time - attackStart > attackReadyTime + 0.25f) {
			isAttacking = false;
		}
	}

	/// <summary>
	/// Overridable; usually movement that will occur when the probe detects movement in the left/- X axis (-1,0)
	/// </summary>
	protected virtual void TriggerLeft() {
		// Walking needs ground underneath, so an airborne enemy or one mid-attack keeps its
		// current input.
		if (isAttacking || !GetProbe(Probe.Type.Down)) {
			return;
		}

		ScreenBox camBox = CameraMovement.c.active;
		
		// Stops the enemy at the left edge of the active camera box and clears the Left result so
		// later checks in this step see it blocked.
		if (transform.position.x <= camBox.transform.position.x - camBox.width * 0.5f) {
            SetProbe(Probe.Type.Left, false);
			return;
		}

		// When both sides are open, keep the existing direction rather than flipping every step.
		if (GetProbe(Probe.Type.Right) && currentInput.x == 1) {
			return;
		}

		currentInput.x = -1;
	}

	/// <summary>
	/// Overridable; usually movement that will occur when the probe detects movement in the right/+ X axis (1,0)
	/// </summary>
	protected virtual void TriggerRight() {
		if (isAttacking || !GetProbe(Probe.Type.Down)) {
			return;
		}

		ScreenBox camBox = CameraMovement.c.active;
		
		if (transform.position.x >= camBox.transform.position.x + camBox.width * 0.5f) {
            SetProbe(Probe.Type.Right, false);
			return;
		}

		// Same tie-break as TriggerLeft: an enemy already walking left keeps going left.
		if (GetProbe(Probe.Type.Left) && currentInput.x == -1) {
			return;
		}

		currentInput.x = 1;
	}

	/// <summary>
	/// Overridable; usually movement that will occur when the probe detects a potential target on a forward axis
	/// </summary>
	protected virtual void TriggerAttack() {
        //Basically this function acts as an intermediate so that start attack can be easily left overridable

		if (isAttacking) {
			return;
		}

		isAttacking = true;
		attackStart = Time.time;

		// Animator-driven enemies start the attack from an animation trigger instead of the timed
		// coroutine; the animation is then expected to call StartAttack.
		if (anim && HasParameter("Charge")) {
			anim.SetTrigger("Charge");
			return;
		}

		// The target is captured now, so the attack aims where the player stood when it was
		// detected, not after the delay.
		StartCoroutine(WaitForAttack(player.transform.position));
	}

    /// <summary>
    /// This is called after a delay to allow the attack to occur (and final calculations of probes)
    /// </summary>
    /// <param name="target">The target we're attacking</param>
	protected virtual IEnumerator WaitForAttack(Vector2 target) {
		yield return new WaitForSeconds(attackReadyTime);
		Attack(target);
	}

	/// <summary>
	/// Overridable; attack movement
	/// </summary>
	/// <param name="target">The target we're attacking</param>
	protected virtual void Attack(Vector2 target) {
		// Large input values make a leap: one fixed step's impulse of y 10 and x ±15, scaled by
		// fixedDeltaTime in ApplyMovement.
		currentInput.y = 10;
		currentInput.x = Mathf.Sign(target.x - transform.position.x) * 15;
	}

	/// <summary>
	/// Overridable; basic movement if no probes are set (AI movement along X axis)
	/// </summary>
	protected virtual void ApplyMovement() {
		AddImpulse(currentInput * Time.fixedDeltaTime);
	}

    //Overrideable by instance to start a custom attack
    public virtual void StartAttack() {
        Attack(NewPlayer.p.transform.position);
    }

	//Utility function: does the animator have this parameter?
	private bool HasParameter(string p) {
		foreach (AnimatorControllerParameter para in anim.parameters) {
			if (para.name == p) {
				return true;
			}
		}

		return false;
	}
}
