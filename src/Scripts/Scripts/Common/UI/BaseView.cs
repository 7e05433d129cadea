/*
 * Abstract base for a UI view component: ContextManager assigns its context with SetContext and
 * then calls the OnEnter, OnPause, OnResume and OnExit hooks that subclasses override. The view
 * also records the objects it clones so they can be destroyed together, and it can ask the shared
 * ContextManager to pop its own entry.
 */
using System.Collections.Generic;
using UnityEngine;


// View
namespace Hawk
{
    [DisallowMultipleComponent]
    public abstract class BaseView : MonoBehaviour
    {
        /// <summary>
        /// Set by SetContext. The parameterless UIPopSelf reads its ViewType, so it must be
        /// assigned before that call.
        /// </summary>
        protected BaseContext arq;

        /// <summary>
        /// Holds every clone made through this class's Instantiate; ClearCaches destroys them and
        /// empties the list.
        /// </summary>
        protected List<GameObject> mCaches = new List<GameObject> ();

        public void SetContext (BaseContext context)
        {
            arq = context;
        }

        /// <summary>
        /// Called when start to use
        /// </summary>
        /// <param name="context"></param>
        public virtual void OnEnter (BaseContext context)
        {
            
        }

        /// <summary>
        /// Called when exit from foreground view stack
        /// </summary>
        /// <param name="context"></param>
        public virtual void OnExit (BaseContext context)
        {
            
        }

        /// <summary>
        /// Called when refresh foreground view stack
        /// </summary>
        /// <param name="context"></param>
        public virtual void OnPause (BaseContext context)
        {
            
        }

        /// <summary>
        /// Called when refresh foreground view stack
        /// </summary>
        /// <param name="context"></param>
        public virtual void OnResume (BaseContext context)
        {
            
        }


        public void DestroySelf ()
        {
            Destroy (gameObject);
        }

        protected void ClearCaches ()
        {
            foreach (GameObject gameObject in mCaches) {
                Destroy (gameObject);
            }

            mCaches.Clear ();
        }

        /// <summary>
        /// Hides Object.Instantiate inside subclasses, so their plain Instantiate calls are
        /// recorded in mCaches. The clone gets no parent here, and its local position is reset to
        /// zero.
        /// </summary>
        protected GameObject Instantiate (GameObject go)
        {
            GameObject newGo = Object.Instantiate (go);
            mCaches.Add (newGo);
            newGo.transform.localPosition = Vector3.zero;
            return newGo;
        }

        protected void SetActive (bool active)
        {
            if (this.gameObject.activeSelf != active)
                this.gameObject.SetActive (active);
        }

        protected void InitPlayerInfoUI ()
        {
        }


        public virtual void UIPopSelf (UIType uIType)
        {
            SetActive (false);
            Singleton<ContextManager>.Instance.Pop (uIType);
        }


        public virtual void UIPopSelf ()
        {
            Singleton<ContextManager>.Instance.Pop (arq.ViewType);
        }
    }
}
