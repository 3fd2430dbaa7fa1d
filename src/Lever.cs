using UnityEngine;

//A lever the player reaches; on an elevator platform it sends the platform to the top.
public class Lever : Trigger {

	public bool isElevator;     //Set by the MovingPlatform it sits on

	protected override void Activate() {
		if (isElevator) {
			GetComponentInParent<MovingPlatform>().Release();
		}
	}
}
