/*
 * Base for views that play an Animator enter or exit state and then call a subclass hook. OnEnter
 * and OnExit store the context, restart the state and wait as long as the controller clip named
 * like the state before calling OnEnterAnimateEnd or OnExitAnimateEnd. When the object is inactive
 * in the hierarchy the hook runs at once, because Unity cannot start a coroutine there. Subclasses
 * override OnAwake, not Awake, so the Animator lookup still runs.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Hawk
{
    /// <summary>
    /// 带进场/出场动画的界面: Animator 状态 "OnEnter"/"OnExit" 播放完后回调
    /// </summary>
    public abstract class AnimateView : BaseView
    {
        protected const string ENTER_STATE = "OnEnter";
        protected const string EXIT_STATE = "OnExit";

        protected Animator _animator;
        // the context that ContextManager hands the view before OnEnter
        protected BaseContext context { get { return arq; } set { arq = value; } }

        protected virtual void Awake()
        {
            _animator = GetComponent<Animator>();
            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }

        public override void OnEnter(BaseContext context)
        {
            this.context = context;
            PlayAnimation(ENTER_STATE);
            AfterAnimation(ENTER_STATE, () => OnEnterAnimateEnd(context));
        }

        public override void OnExit(BaseContext context)
        {
            this.context = context;
            PlayAnimation(EXIT_STATE);
            AfterAnimation(EXIT_STATE, () => OnExitAnimateEnd(context));
        }

        protected virtual void OnEnterAnimateEnd(BaseContext context)
        {
        }

        protected virtual void OnExitAnimateEnd(BaseContext context)
        {
        }

        protected void PlayAnimation(string state)
        {
            if (_animator != null && _animator.isActiveAndEnabled)
            {
                // Layer -1 with normalized time 0 restarts the state from its start even when it
                // is already playing.
                _animator.Play(state, -1, 0);
            }
        }

        /// <summary>
        /// Matches by clip name, not state name: with no controller or no clip named like the state
        /// it returns 0, and the hook runs without waiting for any animation.
        /// </summary>
        protected float GetAnimationStateLenght(string state)
        {
            if (_animator == null || _animator.runtimeAnimatorController == null)
            {
                return 0;
            }
            foreach (AnimationClip clip in _animator.runtimeAnimatorController.animationClips)
            {
                if (clip.name == state)
                {
                    return clip.length;
                }
            }
            return 0;
        }

        public float GetExitAnimationLength()
        {
            return GetAnimationStateLenght(EXIT_STATE);
        }

        protected void PlayFlyOutAudioDelay(float delay = 0.1f)
        {
            // The sound goes through Timer, so it plays after the delay even if the view has
            // exited by then.
            Timer.Register(delay, () => AudioManager.PlayOneShot(eAudioId.audio_Slide));
        }

        private void AfterAnimation(string state, Action callback)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(WaitAnimation(GetAnimationStateLenght(state), callback));
            }
            else
            {
                callback();
            }
        }

        private IEnumerator WaitAnimation(float length, Action callback)
        {
            yield return new WaitForSeconds(length);
            callback();
        }
    }
}
