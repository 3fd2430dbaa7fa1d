using UnityEngine;

//Handles the creaking, oscillating platorm on the second mobile stage
public class MovingPlatform : Springer {
	
	[SerializeField]AudioClip squeak;
	[SerializeField]AudioClip stop;
	[SerializeField]AudioClip moving;
	[SerializeField]AudioClip launching;
	
	//Public target heights and movement settings
	public float topY;
	public float bottomY;
	public float releaseVelocity = 2.0f;
	public float dropVelocity = 2.0f;
	public float dropAccel = 5;
	public float dropMaxSpeed = 6;
	public float dropAmount = 1.5f;
    public float emissionRate = 10;     //The rate at which gear particles are emitted
    public float jumpEmissionMult = 3;  //The rate at which gear particles are emitted when a jump just happened

    //Calculated on the first update
	private float jumpDelay = -1;		// Used to give the player time to jump off, based on player jump/gravity values
	
	//Specials
	public Transform leftGear;
	private float lPrevY;
	private ParticleSystem leftEmitter;
	public Transform rightGear;
	private ParticleSystem rightEmitter;
	private float rPrevY;
	private float gearSize;
    private float targetY;      //Keeps track of where we're going
	
	//Calculations
	private Vector3 nextPos;        //Next platform position
	private Vector3 prevPos;        //Previous platform position
	private float initFrequency;    //Used to reset frequency when the platform cycles
	private float initReduction;    //Used to reset reduction when the platform cycles
	private float activeEmissionRate;   //Base value for emission (based on how long since last hit, whether it's releasing)
	private float lastEmission;     //How long it's been since there was an emission
	private float lastHit;          //The last time the player touched the platform
	private bool releasing;         //Is the platform release being triggered?
	private bool atBottom;          //Is the platform at the bottom?
	
	//Triggers
	public bool autoDrop;           //Whether the platform drops on its own
	[HideInInspector]public bool setTop;    //Used in Editor to move the platform top around
	[HideInInspector]public bool setBottom; //Used in Editor to move the platform bottom around
	[HideInInspector]public float tempPos;  //Used in Editor to preview an offset of the top or bottom

	private BoxCollider2D box;      //The platform's collider
	private Vector2 defaultOffset;  //A default offset for the collider
	private Stepper s;              //A Stepper (used for dropping the platform)

	private float dropTime = -1;    //The time at which the auto-drop should occur
	
	protected override void Start() {
		UpdateMath();
		
		//Lock controls if platform has a lever
		Lever l = GetComponentInChildren<Lever>();
		if (l) {
			l.isElevator = true;
		}

        //For effect math
		gearSize = leftGear.GetComponent<SpriteRenderer>().sprite.bounds.extents.x * 2 * Mathf.PI;
		leftEmitter = leftGear.GetComponentInChildren<ParticleSystem>();
		rightEmitter = rightGear.GetComponentInChildren<ParticleSystem>();

        //Setup reset variables in case of cycling
		box = GetComponent<BoxCollider2D>();
		defaultOffset = box.offset;
		initFrequency = frequency;
		initReduction = reduction;
        s = GetComponent<Stepper>();

        //Initialize position variables
		nextPos = transform.position;
		prevPos = nextPos;
		targetY = nextPos.y;
		current = nextPos.y;
		
		// Unsubscribed in OnDestroy so a destroyed platform is not called on later transitions.
		CameraMovement.onScreenTransition += SetPlatformPos;
	}
	
	private void OnDestroy() {
		CameraMovement.onScreenTransition -= SetPlatformPos;
	}
	
	/// <summary>
	/// Frame-update
	/// </summary>
	private void Update() {
        //Handle variables that are based on player values
		if (jumpDelay < 0) {
			// Time for a jump to peak: jumpForce divided by per-step gravity; with a negative
			// persistentForce.y the -2 makes it positive. Calculated lazily because the player may
			// not exist at Start.
			jumpDelay = NewPlayer.p.jumpForce / NewPlayer.p.persistentForce.y * -2 * Time.fixedDeltaTime;	//Based on player jump values
		}
        // Hooked here instead of Start only when no callback is attached yet, so CheckDrop is
        // never added twice.
        if (s.stepActions == null) {
            s.stepActions += CheckDrop;         //Attach a callback to an existing stepper
        }
		
        //Store off the gear's previous position for calculating the turning amount in fancy-math
		lPrevY = leftGear.position.y;
		rPrevY = rightGear.position.y;
		
        //After all that, lerp our position
		if (transform.position != prevPos) {
			// Interpolates the rendered transform toward prevPos at the rate of one fixed step,
			// smoothing movement between FixedUpdate calls.
			transform.position = Vector3.MoveTowards(transform.position, prevPos, (transform.position - prevPos).magnitude * (Time.deltaTime / Time.fixedDeltaTime));
		}

        //Create emissions for simulating interlocking gears running beneath the platform
		if (activeEmissionRate > 0 && Time.time - lastEmission > activeEmissionRate) {
			if (leftEmitter) {
				leftEmitter.Emit(1);
			}
			if (rightEmitter) {
				rightEmitter.Emit(1);
			}
			lastEmission = Time.time;
		}
		
        //If we're releasing, check for top
		if (releasing) {
			if (Mathf.Abs(transform.position.y - topY) < 0.01f || current >= topY) {
				releasing = false;
				
                //Kick it off!
				if (moving) {
					AudioPool.PlayLoop(moving, "moving" + name, 1, 0, 0.01f, true);
				}
				if (launching) {
					AudioPool.PlayLoop(launching, "launching" + name, 1, 0, 0.01f, true);
				}
				if (stop) {
					AudioPool.PlayOneShot(stop);
				}

                //Calculatet he remaining time of the delay so the bottom plays out smoothly
				float delayExtra = NewPlayer.p.velocity.y / NewPlayer.p.persistentForce.y * -2;	// Remaining delay based on player velocity and gravity
				lastHit = Time.time + delayExtra;
			}
        //Otherwise, if we're at the bottom, make sure sounds start correctly
        } else if (!atBottom) {
			// Tight tolerance because the bottom is reached by clamping to bottomY, so the
			// position lands on it exactly.
			if (Mathf.Abs(transform.position.y - bottomY) < 0.0001f) {
				atBottom = true;
				if (moving) {
					AudioPool.PlayLoop(moving, "moving" + name, 1, 0, 0.01f, true);
				}
				if (launching) {
					AudioPool.PlayLoop(launching, "launching" + name, 1, 0, 0.01f, true);
				}
				if (stop) {
					AudioPool.PlayOneShot(stop);
				}
			}
		}
		
        //Move the platform collider so the player doesn't catch air when sliding off (platform is moved so other boxes overlap, this moves the collider to detect)
		box.offset = defaultOffset + (Vector2)(nextPos - transform.position);

        //Handle the rotational sprites to give the illusion of interlocking gears (this is some fancy math that basically converts his movement to rotation of gears)
		leftGear.localEulerAngles = new Vector3 (0, 0, leftGear.localEulerAngles.z + (leftGear.position.y - lPrevY) / gearSize * 360);
		rightGear.localEulerAngles = new Vector3 (0, 0, rightGear.localEulerAngles.z + (rPrevY - rightGear.position.y) / gearSize * 360);
	}
	
	/// <summary>
	/// Fixed Frame-update, calculates spring so the platform can return to the top and bottom, and calculates drop so the platform has a "fall to bottom" effect
	/// </summary>
	private void FixedUpdate() {
        //Handle releasing and instance attributes like emission
		if ((prevPos - nextPos).sqrMagnitude < 0.0001f) {
			activeEmissionRate = 0;
		} else if (Time.time - lastHit < jumpDelay || releasing) {
			// Interval divided by jumpEmissionMult: emissionRate 10 and multiplier 3 give one
			// particle about every 0.033 s instead of 0.1 s.
			activeEmissionRate = 1 / (emissionRate * jumpEmissionMult);		// Takes fewer emissions to make gear effect when the player is jumping off
		} else {
			activeEmissionRate = 1 / emissionRate;
		}

        //Set up for interpolation
		prevPos = nextPos;

        //Spring logic
		if (dropTime > 0 && !releasing) {	// Dropping logic
			float prev = current;
			// Spring runs toward 0 only for its oscillation; the change in current is applied as a
			// relative offset below.
			SpringStep (0, 0, 9999);
			
			if (dropTime <= Time.time) {
				// Speed starts at -dropVelocity, grows by dropAccel per second and is capped at
				// -dropMaxSpeed; with defaults it reaches -6 after 0.8 s.
				float dropStep = Time.fixedDeltaTime * Mathf.Max(-dropVelocity - (Time.time - dropTime) * dropAccel, -dropMaxSpeed);	// Accelerating drop speed
				nextPos.y = Mathf.Max(nextPos.y - Mathf.Abs(current - prev) + dropStep, bottomY);
			} else {
			    nextPos.y = Mathf.Max(nextPos.y + (current - prev), bottomY);	// Passive movement to give an optional initial drop delay
			}
		} else {                                //Normal spring logic
			// The upper limit passed is a quarter unit above the top, but the position is still
			// clamped to the top-bottom range.
			SpringStep (targetY, releaseVelocity, topY + 0.25f);
			nextPos = new Vector3 (prevPos.x, Mathf.Clamp(current, bottomY, topY), prevPos.z);
		}
	}

	/// <summary>
	/// Used by levers on Stage 2 to release the platform (activate automatically when the lever is hit)
	/// </summary>
	public void Release() {
		// Tolerance matches the top check in Update, so a release at the top cannot restart the
		// launch sound.
		if (Mathf.Abs(transform.position.y - topY) < 0.01f) {	// Prevent release if platform is currently at top
			return;
		}
		
		if (launching) {
			AudioPool.PlayLoop(launching, "launching" + name, 1, 1, 1, true);
		}
		
        //Set up the calculations for position that will allow for the platform to respond to being pushed from a render-checked lever
		current = transform.position.y;
		targetY = topY;
		releasing = true;
		atBottom = false;
		dropTime = -1;
	}
	
	//Called when the player is on top of the platform
	public void CheckDrop() {
		if (releasing) {
			return;
		}
		
        //If we're at the bottom, the player is outside the range that would allow for pushing the platform back up...
		if (Time.time - lastHit > jumpDelay && NewPlayer.p.velocity.y < 3) {
			if (squeak && !atBottom) {
				AudioPool.PlayOneShot(squeak);
			}
			
            //Drop the platform (special case for auto-drop platforms)
			if (autoDrop) {
				// First drop of a cycle uses half the amount; later drops while the timer runs use
				// the full amount.
				current = dropAmount * (dropTime > 0 ? 1 : 0.5f);
				
                //If this next drop will trigger the cycle, reset the frequency and reduction
				if (dropTime > 1) {
					dropTime--;
					frequency = initFrequency;
					reduction = initReduction;
					UpdateMath();
				} else {
                    //Otherwise, reduce the springiness and increase the frequency to up the tension (this speeds up the repetition until it borks)
					frequency = initFrequency * 1.5f;
					// Halfway between the original reduction and 1.
					reduction = 0.5f + (0.5f * initReduction);
					dropTime = Time.time + jumpDelay / 2;
					UpdateMath();
					
					if (moving) {
						if (Mathf.Abs(transform.position.y - bottomY) > 0.01f) {
							AudioPool.PlayLoop(moving, "moving" + name, 1, 1, 1, true);
						}
					}
				}
			} else {
                //Otherwise, it's a normal platform drop (based on player position)
				current = prevPos.y;
				// A normal drop lowers the target by dropAmount but never below the bottom.
				targetY = Mathf.Clamp(prevPos.y - dropAmount, bottomY, topY);
			}
		}

		lastHit = Time.time;
	}
	
    //Used to make sure the platform is in the correct position on screen transition
	public void SetPlatformPos() {
		// Leaves the platform alone while it is moving, recently touched, or close to the player,
		// so a transition never snaps it out from under them.
		if (releasing || (prevPos - nextPos).sqrMagnitude >= 0.0001f || Time.time - lastHit < jumpDelay + 2 && lastHit != 0 || (NewPlayer.p.transform.position - nextPos).sqrMagnitude < 1) {
			return;
		}
		
		if (dropTime > 0) {
			dropTime = -1;
		}
		
        //Move the platform to the closest position as related to the player
		float topDiff = ((Vector2)NewPlayer.p.transform.position - new Vector2 (transform.position.x, topY)).sqrMagnitude;
		float bottomDiff = ((Vector2)NewPlayer.p.transform.position - new Vector2 (transform.position.x, bottomY)).sqrMagnitude;
		if (topDiff < bottomDiff) {
			current = topY;
			atBottom = false;
			if (moving) {
				AudioPool.PlayLoop(moving, "moving" + name, 0, 0, 0.01f, true);
			}
		} else {
			current = bottomY;
			atBottom = true;
			if (moving) {
				AudioPool.PlayLoop(moving, "moving" + name, 0, 0, 0.01f, true);
			}
		}

        //Set up for calculations
		nextPos = new Vector3 (transform.position.x, current, transform.position.z);
		targetY = current;
	}
	
    //Used in the editor to show where the platform top and bottom are (useful for moving them)
	public void OnDrawGizmos() {
		Vector3 topPos = new Vector3 (transform.position.x, topY, transform.position.z);
		Vector3 botPos = new Vector3 (transform.position.x, bottomY, transform.position.z);
		
		if (setTop) {
			topPos += new Vector3(0, tempPos);
		} else if (setBottom) {
			botPos += new Vector3(0, tempPos);
		}
		
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(topPos, Vector3.one * 0.5f);
		Gizmos.DrawWireCube(botPos, Vector3.one * 0.5f);
        Gizmos.DrawLine(topPos, botPos);
	}
}
