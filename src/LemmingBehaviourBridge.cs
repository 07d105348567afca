/*
 * Animator state behaviour that calls OnPlaceBridge on the character once per entry into the
 * state, after playback passes 70%.
 */
using UnityEngine;

public class LemmingBehaviourBridge : StateMachineBehaviour
{
    private bool placedBridge;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        placedBridge = false;
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The flag, reset in OnStateEnter, stops the call from repeating during the remaining
        // updates.
        if (stateInfo.normalizedTime > 0.7f && placedBridge == false)
        {
            Lemming l = animator.gameObject.GetComponent<Lemming>();
            l.OnPlaceBridge();
            placedBridge = true;
        }
    }
}
