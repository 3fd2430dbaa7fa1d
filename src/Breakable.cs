using UnityEngine;

/// <summary>
/// An Attackable hit by the player's Swing box: each hit costs one health, and at zero the object
/// is taken out of play.
/// </summary>
public class Breakable : Attackable {
	public int health;

	protected override void Start() {
		attackLayer = "Swing";
		// Invulnerable for as long as a swing lasts, so one swing hits once.
		iDuration = NewPlayer.swingDuration;
		base.Start();
	}

	protected override void TriggerAttackedCollision(PhysicsBase pb) {
		GetHit(pb);
	}

	protected virtual void GetHit(PhysicsBase pb) {
		health--;
		if (health <= 0) {
			BreakObject(pb);
		}
	}

	protected virtual void BreakObject(PhysicsBase pb) {
		// Without its collider and updates it no longer moves, blocks or hurts.
		GetComponent<BoxCollider2D>().enabled = false;
		enabled = false;
	}
}
