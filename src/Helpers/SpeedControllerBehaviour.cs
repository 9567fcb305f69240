/*
 * Stretches an animator state to a chosen duration. On entry the animator speed becomes the
 * state's length divided by the requested time, and on exit it resets to 1. For example, a 2 s
 * state with time 0.5 plays at speed 4.
 */
using UnityEngine;
using Zenject;

namespace Game.Helpers
{
    public class SpeedControllerBehaviour : StateMachineBehaviour
    {
        private float _currentAnimationTime;

        public void SetSummaryTime(float time) => _currentAnimationTime = time;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            // A time of zero or less leaves the speed unchanged.
            if(_currentAnimationTime > 0) animator.speed = stateInfo.length / _currentAnimationTime;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            animator.speed = 1f;
        }
    }
}
