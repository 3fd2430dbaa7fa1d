using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[RequireComponent(typeof(BoxCollider2D))]
public class PhysicsBase : MonoBehaviour {
	//public variables
	public LayerMask mask;
	public Vector2 persistentForce = new Vector2(0, -0.75f);
	public float mass = 1;
	public float friction = 0.25f;
	public float maxSlope = 60;
	public float maxSpeed = 0.5f;
	public float maxFall = 0.75f;
	public LayerMask ignoreLayers;

	//property variables
	public Vector2 groundNormal {get; protected set;}
	public List<Collider2D> cols {get; protected set;}
	public List<Vector2> colNormals {get; protected set;}

	//inspector variables
	[SerializeField]
	protected bool followSlope;
	public bool kinematic = false;
	[SerializeField]
	protected float fullStickSlope;
	[SerializeField]
	protected float stickRange;

	//protected variables
	protected Vector2 box; //the size of the collider
	protected Vector2 boxOffset; //the offset of the collider
	protected Vector2 normalAdjust; //normal adjustment
	protected float angle; //the normal angle
	protected Vector3 nextPosition;

	protected List<Raycaster> raycasters = new List<Raycaster>();
	protected List<Vector2> normalEffects = new List<Vector2>();
	private List<int> groundVals = new List<int>();

	public Vector2 velocity = new Vector2(); //velocity
	public Vector2 pendingVelocity = new Vector2(); //velocity
	protected Vector2 nextPendingVelocity = new Vector2(); //next velocity: so all InstantForces occur at the same time

	//variables that track tethered
	private List<Vector2> tetherFocus = new List<Vector2>();
	private List<Transform> tetherObject = new List<Transform>();
	private List<float> tetherRadius = new List<float>();
	private bool tethered = false;

	protected float rotationPerFrame = 0;

	protected List<Collider2D> childColliders = new List<Collider2D>();

	//static variable to save time calculating fixedDeltaTime squared on every instance
	static float fDTSquared = 0;

	//unity functions
	protected virtual void Start () {
		colNormals = new List<Vector2>();
		cols = new List<Collider2D>();
		// Shared across instances, so it is computed once from the fixed step at first Start.
		if (fDTSquared == 0) {
			fDTSquared = Time.fixedDeltaTime*Time.fixedDeltaTime;
		}
		BoxCollider2D bc = GetComponent<BoxCollider2D>();
		nextPosition = transform.position;
		// The box size includes scale; the offset is taken unscaled.
		box = Vector2.Scale(bc.size, transform.localScale);
		boxOffset = bc.offset;
		SetRaycasts(); //initialize raycasters
		childColliders = new List<Collider2D>(GetComponentsInChildren<Collider2D>()); //get children colliders
	}

	protected virtual void SetRaycasts() {
		AddRaycaster(Vector2.zero, Vector2.up, mask); //up
		AddRaycaster(Vector2.zero, Vector2.down, mask, true); //down
		AddRaycaster(Vector2.zero, Vector2.left, mask); //left
		AddRaycaster(Vector2.zero, Vector2.right, mask); //right
	}

	protected virtual void Update() {
		if (transform.position != nextPosition) { //if position isn't right
			// Moves at velocity per physics step scaled to the render frame time, so the visual
			// reaches nextPosition in about one fixed step.
			transform.position = Vector3.MoveTowards(transform.position,nextPosition, (velocity.magnitude)*(Time.deltaTime/Time.fixedDeltaTime)); //lerp position
		}
		if (rotationPerFrame != 0) {
			transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + rotationPerFrame*Time.deltaTime);
		}
		if (followSlope) { //if following slope
			Quaternion q;
			if (groundNormal != Vector2.zero) {
				q = Quaternion.Euler(0, 0, Mathf.Atan2(groundNormal.y, groundNormal.x)*Mathf.Rad2Deg - 90); //find the required z rotation
			} else {
				q = Quaternion.identity;
			}
			transform.localRotation = Quaternion.Lerp(transform.localRotation, q, Time.deltaTime*10); //lerp to it
		}
		// Moving tether targets are resampled every frame; a destroyed Transform leaves its last
		// known position as a fixed point.
		tethered = tetherFocus.Count > 0;
		if (tethered) {
			for (int i = 0; i < tetherObject.Count; i++) {
				if (tetherObject[i]) {
					tetherFocus[i] = tetherObject[i].position;
				}
			}
		}
	}

	protected virtual void FixedUpdate() {
		// Impulses gathered during the previous frame are applied together here, so their order
		// within that frame does not matter.
		pendingVelocity += nextPendingVelocity;
		nextPendingVelocity = Vector2.zero;
		// Snaps away any partial visual interpolation made by Update before the physics step.
		transform.position = nextPosition;
		// Only impulses added with ignoreKinematic (god mode) reach a kinematic body's pendingVelocity.
		velocity = CalcPhysics(velocity + pendingVelocity); //do physics

		if (velocity.sqrMagnitude < 0.00000001f) velocity = Vector2.zero; //clamp small velocity to 0
		pendingVelocity = Vector2.zero;
	}

	//public functions
	//function to add a raycaster : adds with or without defined mask
	protected void AddRaycaster(Vector2 origin, Vector2 dir, LayerMask mask, bool isGround = false) {
		// Kinematic bodies never get a ground cast, so their groundNormal stays zero.
		if (kinematic) {
			isGround = false;
		}
		Raycaster r = new Raycaster();
		r.Init(mask,origin,dir,box,transform);
		r.SetAsGround(isGround);
		raycasters.Add(r);
		normalEffects.Add(Vector2.zero);
		if (isGround) {
			// Remembers which normalEffects entries come from ground casts so groundNormal can sum
			// only those.
			groundVals.Add(normalEffects.Count - 1);
		}
	}
	protected void AddRaycaster(Vector2 origin, Vector2 dir) {
		// Masks every layer.
		LayerMask lm = ~0;
		AddRaycaster(origin,dir,lm);
	}

	//physics
	public Vector2 CalcPhysics(Vector2 v) {
		if (normalAdjust != Vector2.zero) { 
			// The angle is signed opposite to normalAdjust.x, so slopes rising to either side give
			// angles of opposite sign, matching the rotation used in AddPersistentForce.
			angle = Vector2.Angle(persistentForce,-normalAdjust)*-Mathf.Sign(normalAdjust.x); //find angle
		} else {
			angle = 0;
		}
		Vector2 add = v + AddPersistentForce(angle); //add peristent force

		if (tethered) {
			add = AdjustForTethers(add); //pull toward tethers
		}
		float min_dist = Mathf.Min(box.x,box.y)/2; //minimum distance needed
		int dist_mult = 0; //multiplier for the distance
		Vector2 ray = Vector2.zero; //ray calculated
		Vector2 n = Vector2.zero; //normal adjustment
		// Steps along the move in chunks of half the box's smaller side, so a fast body cannot
		// pass through a collider thinner than one step. Example: a 1x2 box steps 0.5 at a time,
		// so a move of 1.3 is checked at 0.5, 1.0 and 1.3. It stops at the first step that yields
		// a normal adjustment.
		while (add.magnitude >= dist_mult*min_dist && n == Vector2.zero) { //while we're stepping through and haven't found a normal adjustment
			dist_mult++; //increase multiplier
			//calculate our new ray: take the ray, normalize it, and multiply by either the next multiple of min_dist or the magnitude of the ray (to not snap inside things)
			ray = (add.normalized)*Mathf.Min(dist_mult*min_dist,add.magnitude);
			Vector2 step = (Vector2)transform.position + boxOffset + ray;
			CheckCollisions(step, out n); //recheck collisions
		}
		normalAdjust = n; //set normal adjust
		// From here the move is only as far as the step that collided, not the full requested
		// velocity.
		add = ray; //new addition gets the calculated ray

		CheckBadRaycasts(); //make sure a raycaster isn't counteracting another. Don't overstep!

		Vector2 v2 = add + normalAdjust; //all traveled is the ray with normal adjusted
		nextPosition = transform.position + (Vector3)v2; //set that as next position
		// Velocity becomes the distance actually travelled only when the normal push barely
		// changes the move's length, or when the first hit collider is tagged "Moving" and its
		// offset points within 90 degrees of the move; otherwise the requested velocity is kept.
		if ((normalAdjust+add).sqrMagnitude - add.sqrMagnitude < 0.0000001f || (cols.Count > 0 && cols[0].tag == "Moving" && Mathf.Abs(Vector2.Angle(cols[0].offset,v2)) < 90)) { //if our change in magnitude from standard movement (normalAdjust) is small or if we're on a platform moving away from us
			v = v2; //our velocity is the same as the distance we move
		}
		
		// On slopes steeper than maxSlope, friction is skipped and x is limited by maxFall instead
		// of maxSpeed.
		if (Mathf.Abs(angle) > maxSlope) { //if we're at too steep a slope
			return ClampSpeed(v,maxFall,maxFall); //only clamp
		}
		
		float xAdd = 0;
		if (normalAdjust != Vector2.zero) { //if we're on the ground
			xAdd = friction*Time.fixedDeltaTime*Mathf.Sign(v.x); //get friction
		}
		// Friction may only slow x toward zero, never reverse it; if it would overshoot, x is
		// removed entirely.
		if ((v.x-xAdd)*v.x <= 0) { //grab x if it would be negative or 0
			xAdd = v.x;
		}
		return ClampSpeed(v - new Vector2(xAdd,0),maxSpeed,maxFall); //clamp before returning
	}

	//functions to add velocity to match tethers
	private Vector2 AdjustForTethers(Vector2 add) {
		for (int i = 0; i < tetherFocus.Count; i++) { //for all tethers
			Vector2 rdj = Vector2.zero;
			Vector2 p = (Vector2)transform.position + boxOffset + add; //calculate position
			float mag = (p-tetherFocus[i]).magnitude; //distance from tether
			if (mag > tetherRadius[i]) { //too far from Tether
				rdj = (p-tetherFocus[i]).normalized*(mag - tetherRadius[i]);
				Vector2 ex = rdj.normalized + add.normalized;
				float sign = (ex.x < 0) ? -1 : 1;
				add -= rdj;
				// The overshoot is removed, then part of it is added back rotated 90 degrees,
				// turning radial pull into a swing around the focus.
				rdj = ((Vector2)(Quaternion.Euler(0,0,90*sign)*rdj))*5*Time.fixedDeltaTime; //rotate it to give a more "fun" effect for platforms
				add += rdj; //add it
			}
		}
		return add;
	}

	//add persistent force independent of angle
	private Vector2 AddPersistentForce(float angle) {
		// Beyond fullStickSlope + stickRange the force acts unrotated. Within fullStickSlope it is
		// fully rotated by the slope angle, and between the two it blends linearly. Example:
		// fullStickSlope 30, stickRange 20, angle 40 gives a scalar of 1 - 10/20 = 0.5.
		if (Mathf.Abs(angle) < fullStickSlope + stickRange) { //spherical linear interpolation is only used if we're within the range we use it in
			Vector2 pf2 = (Vector2)(Quaternion.Euler(0,0,angle)*persistentForce); //get angle between the two
			float scalar = (Mathf.Abs(angle) <= fullStickSlope) ? 1 : 0; //check for fullStickSlope
			if (scalar != 1 && stickRange != 0) { //multiply 
				// A stickRange of zero skips this division; the scalar then stays 0 past
				// fullStickSlope.
				scalar = Mathf.Clamp01(1 - (Mathf.Abs(angle) - fullStickSlope)/stickRange);
			}
			Vector2 target = (persistentForce*(1-scalar) + pf2*scalar);
			return target*Time.fixedDeltaTime;
		} else {
			return persistentForce*Time.fixedDeltaTime;
		}
	}

	//Check Collisions
	private void CheckCollisions(Vector2 pos, out Vector2 n) {
		cols.Clear(); //clear collider list
		colNormals.Clear(); //clear collider normal list
		n = Vector2.zero; //zero the normal adjustment
		groundNormal = Vector2.zero; //zero ground normal
		bool check = true; //checks if we should check for normal adjustments again
		RaycastHit2D rh = new RaycastHit2D();
		int iteration = 0;
		// Each pass re-casts from the position already shifted by the accumulated push n, so a
		// push out of one surface can reveal another. It is capped at 3 passes so opposing
		// surfaces cannot loop forever.
		while (check && iteration < 3) { //while we should still check
			iteration++;
			check = false; //set check to false temporarily
			for (int i = 0; i < raycasters.Count; i++) { //for all raycasters
				rh = raycasters[i].Raycast(pos+raycasters[i].mainOrigin + n, raycasters[i].mainDirection); //raycast
				if (rh.collider == null || childColliders.Contains(rh.collider)) { //if we didn't hit anything
					normalEffects[i] = Vector2.zero; //zero its effect
				} else {
					if (rotationPerFrame != 0) {
						rotationPerFrame = 0; //set rotation to 0
					}
					PhysicsBase pb = rh.collider.GetComponent<PhysicsBase>();
					// Hits on ignored layers still notify the other body, then are re-cast with
					// that layer masked out, so they never shape this body's movement.
					if ((ignoreLayers & 1 << rh.collider.gameObject.layer) == 1 << rh.collider.gameObject.layer) { //if we should ignore this object's collision
						if (!pb) {
							pb = rh.collider.GetComponentInParent<PhysicsBase>();
						}
						if (pb) { //if PhysicsBase
							CollideWith(pb, rh.collider);
						}
						rh = raycasters[i].Raycast(pos+raycasters[i].mainOrigin + n, raycasters[i].mainDirection, ignoreLayers); //raycast excluding this mask
						if (rh.collider == null) continue; //if that didn't hit, continue
					} else if (pb && pb != this) {
						CollideWith(pb, rh.collider);
					}
					if (!cols.Contains(rh.collider)) cols.Add(rh.collider); //add collider to list
					if (!colNormals.Contains(rh.normal)) colNormals.Add(rh.normal);
					check = true; //check again!
					if (!draw) {
						draw = true; //this is just so we can draw these spheres, not necessary for the code
						drawPos = pos;
					}
					// The push is the part of the ray that lies inside the surface: a hit at
					// fraction 0.25 on a ray of length 2 pushes 1.5 along the normal.
					normalEffects[i] = (rh.normal)*(1-(rh.fraction))*raycasters[i].distance; //set to the normal
					groundNormal = Vector2.zero; //reset ground normal
					for (int j = 0; j < groundVals.Count; j++) { //find new ground
						groundNormal += normalEffects[groundVals[j]];
					}
					n += (rh.normal)*(1-(rh.fraction))*raycasters[i].distance; //get the distance we'd have to move to adjust to avoid the normal (we move slightly more than we need to)
				}
			}
		}
	}

	//function to check bad raycasting (Platform Exception)
	private void CheckBadRaycasts() {
		// With zero velocity there is no direction to break ties, so opposing pushes are left as
		// they are.
		if (velocity == Vector2.zero) return;
		for (int i = 0; i < normalEffects.Count - 1; i++) {
			if (normalEffects[i] == Vector2.zero) {
				continue; //if no effect, does not need to be checked against
			}
			for (int j = i + 1; j < normalEffects.Count; j++) { //for all pairs
				// Two raycasters whose pushes cancel mean the body sits squeezed between surfaces.
				// One push is removed, the ground one preferred, otherwise the one whose normal
				// points closer to the velocity. At an equal angle neither is removed.
				if ((normalEffects[i] + normalEffects[j]).sqrMagnitude < 0.001f) { //if they essentially cancel each other out
					if (raycasters[i].isGroundCast && !raycasters[j].isGroundCast) {
						normalAdjust -= normalEffects[j]; //prioritize ground
					} else if (!raycasters[i].isGroundCast && raycasters[j].isGroundCast) {
						normalAdjust -= normalEffects[i]; //prioritize ground
					} else {
						float angle1 = Mathf.Atan2(normalEffects[i].y, normalEffects[i].x)*Mathf.Rad2Deg; //get angle of first
						float angle2 = Mathf.Atan2(normalEffects[j].y, normalEffects[j].x)*Mathf.Rad2Deg; //get angle of second
						float angleV = Mathf.Atan2(velocity.y, velocity.x)*Mathf.Rad2Deg; //get angle of velocity
						float delta1 = Mathf.Abs(Mathf.DeltaAngle(angle1, angleV)); //get angle between angle1 and angleV
						float delta2 = Mathf.Abs(Mathf.DeltaAngle(angle2, angleV)); //get angle between angle2 and angleV
						if (delta1 < delta2) { //compare
							normalAdjust -= normalEffects[i]; //subtract
						} else if (delta1 > delta2) {
							normalAdjust -= normalEffects[j];
						}
					}
				}
			}
		}
	}

	//collisions
	protected virtual void CollideWith(PhysicsBase pb, Collider2D hit) {
		DefaultCollision(pb,hit);
	}

	protected void DefaultCollision(PhysicsBase pb, Collider2D hit) {
		if (kinematic) return;
		// The push direction blends away-from-the-other-body, the current normal adjustment and
		// the other body's motion. It is scaled by its speed and mass ratio, then halved.
		Vector2 v = (((Vector2)transform.position-(Vector2)pb.transform.position).normalized + normalAdjust.normalized + pb.velocity.normalized).normalized;
		v *= pb.velocity.magnitude;
		AddImpulse((v*pb.mass/mass)*0.5f);
	}

	//Clamp Speed
	private Vector2 ClampSpeed(Vector2 v, float xLimit, float yLimit) {
		// Limits are given per second and turned into per-step distances.
		float x = xLimit*Time.fixedDeltaTime;
		float y = yLimit*Time.fixedDeltaTime;
		// Only downward y speed is limited; upward speed is not clamped.
		return new Vector2(Mathf.Clamp(v.x,-x,x),Mathf.Max(v.y,-y));
	}

	//Add Instant Forces
	public void AddImpulse(Vector2 force, bool ignoreKinematic = false) {
		bool godMode = kinematic && ignoreKinematic;
		if (!kinematic || godMode) {
			nextPendingVelocity += force;
		}
	}
	public void AddRotation(float rotation) {
		rotationPerFrame = rotation;
	}

	//tether functions
	public void AddTether(Transform obj, float radius) { //tether to a transform
		int index = tetherObject.IndexOf(obj);
		if (index > -1) { //if already part of this tether, modify radius instead of adding
			tetherRadius[index] = radius;
		} else {
			tetherObject.Add(obj);
			tetherRadius.Add(radius);
			tetherFocus.Add(obj.position);
		}
	}
	public void AddTether(Vector2 focus, float radius) { //tether to a static point
		//null Transform is static tether
		int index = tetherFocus.IndexOf(focus);
		if (index > -1) { //if already part of this tether, modify radius instead of adding
			tetherRadius[index] = radius;
		} else {
			tetherObject.Add(null);
			tetherRadius.Add(radius);
			tetherFocus.Add(focus);
		}
	}
	public void RemoveTether(Vector2 focus) { //remove tether paired with static focus point
		int index = tetherFocus.IndexOf(focus);
		if (index > -1) { //if it exists, remove it
			tetherObject.RemoveAt(index);
			tetherRadius.RemoveAt(index);
			tetherFocus.RemoveAt(index);
		}
	}
	public void RemoveTether(Transform obj) { //remove tether paired with transform
		int index = tetherObject.IndexOf(obj);
		if (index > -1) { //if it exists, remove it
			tetherObject.RemoveAt(index);
			tetherRadius.RemoveAt(index);
			tetherFocus.RemoveAt(index);
		}
	}
	public void RemoveAllTethers() { //remove all tethers
		tethered = false;
		tetherObject.Clear();
		tetherRadius.Clear();
		tetherFocus.Clear();
	}

	public void Teleport(Vector3 pos) {
		nextPosition = pos;
		transform.position = pos;
	}

	//debug drawing : draws box if raycast is drawn
	private bool draw = false;
	private Vector2 drawPos;
	void OnDrawGizmos() {
		if (draw) {
			Gizmos.color = Color.red;
			Gizmos.DrawLine(drawPos + new Vector2(box.x/2,box.y/2),drawPos + new Vector2(box.x/2,box.y/-2));
			Gizmos.DrawLine(drawPos + new Vector2(box.x/2,box.y/-2),drawPos + new Vector2(box.x/-2,box.y/-2));
			Gizmos.DrawLine(drawPos + new Vector2(box.x/-2,box.y/-2),drawPos + new Vector2(box.x/-2,box.y/2));
			Gizmos.DrawLine(drawPos + new Vector2(box.x/-2,box.y/2),drawPos + new Vector2(box.x/2,box.y/2));
			draw = false;
		}
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(transform.position,transform.position + (Vector3)velocity/Time.deltaTime);
	}
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.white;
		for (int i = 0; i < tetherFocus.Count; i++) {
			Gizmos.DrawWireSphere(tetherFocus[i],tetherRadius[i]);
		}
	}

	private string DebugVector(Vector2 v) {
		return "( " + v.x + " , " + v.y + " )";
	}
}

/*RAYCASTER : stores a bunch of data for running a Raycast*/
public class Raycaster {
	private const int PlatformLayer = 9; //layer of one-way platforms

	//variables
	private LayerMask mask; //mask
	public float distance; //distance to go

	//debug variables
	private Vector2 prevOrigin;
	private Vector2 prevDirection;
	private float prevTime;

	//Raycast Data
	public Vector2 mainOrigin; //raw origin
	public Vector2 mainDirection; //raw direction
	public Transform parent; //the transform it's attached to

	//flags
	public bool isGroundCast; //if it's a ground cast
	private bool canCollideWithPlatform; //if it can collide with a Platform type Platform
	private bool badCollide; //if it didn't go through a platform

	//full constructors
	public Raycaster() {
		mask = ~0;
		prevOrigin = Vector2.zero;
		prevDirection = Vector2.zero;
	}

	public Raycaster(LayerMask mask) {
		this.mask = mask;
		prevOrigin = Vector2.zero;
		prevDirection = Vector2.zero;
	}

	//initializer : finds distance the ray needs to go
	public void Init(LayerMask mask, Vector2 origin, Vector2 direction, Vector2 box, Transform t) {
		this.mask = mask;
		parent = t;
		direction.Normalize();
		mainOrigin = origin;
		mainDirection = direction;
		prevOrigin = (Vector2)t.position + origin;
		prevDirection = direction;
		// Distance is taken from the origin to the box edge along the direction, so the ray only
		// reaches the body's own boundary.
		if (direction.x == 0) {
			//find difference between box.x/2 and origin, and then multiply by direction to get out distance to raycast with poythagorean theorem; raycast starts cast in box so we add to start in box and not too far
			distance = Mathf.Abs(box.y/2*direction.y - origin.y);
		} else {
			float slope = direction.y/direction.x;
			if (slope == 0) {
				distance = Mathf.Abs(box.x/2*direction.x - origin.x);
			} else {
				// For diagonal rays both the vertical and the horizontal edge are intersected, and
				// the nearer hit is the edge the ray leaves through.
				float b = box.x/2*Mathf.Sign(direction.x);
				float b2 = box.y/2*Mathf.Sign(direction.y);
				float yInt = origin.y - (origin.x*slope);
				//(x,mx+b)
				float d = Vector2.Distance(origin,new Vector2(b,slope*b + yInt));
				//(c-b/m,b)
				float d2 = Vector2.Distance(origin,new Vector2((b2-yInt)/slope,b2));
				distance = Mathf.Min(d,d2);
			}
		}
	}

	public void SetAsGround(bool isGround) {
		isGroundCast = isGround;
	}

	//Raycast function : wrapper for Physics raycast based on boolean isGround and variables
	public RaycastHit2D Raycast(Vector2 origin, Vector2 dir, int ignoreLayers = 0) {
		LayerMask lm;
		if (isGroundCast) {
			// Platforms are included only when the body did not rise since the last cast, or
			// already rests on one, which lets it jump up through them.
			if (prevOrigin.y >= origin.y || canCollideWithPlatform) {
				lm = mask + (1 << PlatformLayer);
			} else {
				lm = mask;
			}
		} else {
			lm = mask;
		}
		// Ignored layers are cleared from the mask, whether or not each of them is in it.
		lm &= ~ignoreLayers;
		//Filter out Platforms
		RaycastHit2D[] hits = Physics2D.RaycastAll(origin, dir, distance, lm);
		for (int i = 0; i < hits.Length; i++) {
			if (hits[i].collider != null && hits[i].collider.transform != parent) {
				if (hits[i].collider.gameObject.layer == PlatformLayer) { //is a platform
					// A platform hit in the near half of the ray means the body started inside it
					// from the side; that hit is skipped rather than landed on.
					if (!canCollideWithPlatform && hits[i].fraction < 0.5f) { //hit the platform from the side and is trying to collide with it
						badCollide = true; //set bad collide to true before continuing
					} else {
						canCollideWithPlatform = true; //can collide with a platform now
						prevOrigin = origin;
						prevDirection = dir;
						return hits[i];
					}
				} else {
					canCollideWithPlatform = false; //no longer may collide with a platform
					prevOrigin = origin;
					prevDirection = dir;
					return hits[i];
				}
			}
		}
		prevOrigin = origin;
		prevDirection = dir;
		// Platforms become solid again only after a platform-aware cast with no sideways overlap.
		if (lm == mask + (1 << PlatformLayer) && !badCollide) { //if all hit are platforms or noone it
			canCollideWithPlatform = true; //if we're doing a platform sensitive cast, badcollide is false, and we hit a platform, we can collide
		}
		badCollide = false; //reset
		return new RaycastHit2D();
	}

	//add/remove layers from the mask
	public void RemoveFromMask(string layer) { //remove a mask
		int layernum = 1 << LayerMask.NameToLayer(layer);
		// Guards against subtracting a bit that is absent, which would corrupt other layers.
		if ((mask & layernum) == layernum) { //if it exists
			mask -= layernum; //take it away
		}
	}
	public void AddToMask(string layer) { //add a mask
		int layernum = 1 << LayerMask.NameToLayer(layer);
		if ((mask & layernum) != layernum) { //if it doesn't exists
			mask += layernum; //add it
		}
	}

	//debugging
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawLine(prevOrigin,(prevOrigin + prevDirection*distance));
	}

	//debugging
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.green;
		Gizmos.DrawLine(prevOrigin,(prevOrigin + prevDirection*distance));
	}
}
