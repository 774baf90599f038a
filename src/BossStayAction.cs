using UnityEngine;
using Random = System.Random;

public class BossStayAction : StateMachineBehaviour
{
	// OnStateEnter is called by the system when transitioning to a
	// state
	override public void OnStateEnter (Animator animator, 
		AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetInteger("State", 1);
	}
}
