using UnityEngine;

/// <summary>
/// A body hit by colliders on attackLayer: each hit calls TriggerAttackedCollision, then the body is
/// invulnerable for iDuration seconds, until Recover.
/// </summary>
public class Attackable : PhysicsBase {
	public string attackLayer;
	public float iDuration;
	protected float iTimer; //time of the last hit

	private bool invulnerable = false;

	protected override void CollideWith(PhysicsBase pb, Collider2D hit) {
		if (hit.gameObject.layer != LayerMask.NameToLayer(attackLayer)) {
			base.CollideWith(pb, hit);
		} else if (!invulnerable) { //while invulnerable, attacks pass without a hit or a push
			iTimer = Time.time;
			invulnerable = true;
			TriggerAttackedCollision(pb);
			Invoke("Recover", iDuration);
		}
	}

	protected virtual void TriggerAttackedCollision(PhysicsBase pb) {
	}

	protected virtual Vector2 ModifyForce(Vector2 force, PhysicsBase pb) {
		return force;
	}

	protected virtual void Recover() {
		invulnerable = false;
	}
}
