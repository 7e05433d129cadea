/*
 * Keeps an ordered stack of UI contexts, with the top last in the list, and maps each context to
 * the single view that UIManager holds for its ViewType. Push pauses the current top, appends the
 * new context and enters its view. Pop removes a matching context from anywhere in the stack,
 * exits its view, resumes the new top and broadcasts that top's cutout config. After each change,
 * refreshLayer puts the top view on the ForwardUI layer and moves the views beneath it to
 * ForwardUI or OutUI. Views are never destroyed here.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Hawk
{
    /// <summary>
    /// Singleton impl.
    /// UI context manager.
    /// </summary>
    public class ContextManager
    {
        private List<BaseContext> _contextStack = new List<BaseContext> ();
        /// <summary>
        /// The last context removed by Pop, kept so callers can still read it through
        /// GetPopPreContext after it leaves the stack.
        /// </summary>
        private BaseContext popPreContext;

        /// <summary>
        /// Layer indices are resolved by name once, when the manager is constructed.
        /// </summary>
        int FORWARD_UI_LAYER = LayerMask.NameToLayer("ForwardUI");
        int OUTUI =  LayerMask.NameToLayer("OutUI");

        private ContextManager ()
        {
        }

        public static ContextManager Instance
        {
            get { return Singleton<ContextManager>.Instance; }
        }

        public BaseContext GetPopPreContext ()
        {
            return popPreContext;
        }

        private void refreshLayer ()
        {
            if (_contextStack.Count > 0) {
                BaseContext topContext = _contextStack[_contextStack.Count - 1];
                if (topContext != null) {
                    BaseView topView = Singleton<UIManager>.Instance.GetSingleUI(topContext.ViewType).GetComponent<BaseView>();
                    topView.gameObject.layer = FORWARD_UI_LAYER;
                }

                for (int i = _contextStack.Count - 2; i >= 0; i--) {
                    BaseContext context = _contextStack[i];
                    BaseView popView = Singleton<UIManager>.Instance.GetSingleUI(context.ViewType).GetComponent<BaseView>();
                    
                    // Every lower view's layer depends on the top view's camera type, not its own.
                    // For example, with SceneLoadingView (Overlay) on top, all views beneath it go
                    // to OutUI.
                    if (topContext.ViewType.canvansConfig.cameraType == CameraType.Overlay) {
                        popView.gameObject.layer = OUTUI;
                    } else {
                        popView.gameObject.layer = FORWARD_UI_LAYER;
                    }
                }
            }
        }

        public void Push (BaseContext nextContext)
        {
            if (nextContext != null) {
                // ShopView and DiscountView contexts are dropped silently: nothing is pushed,
                // paused or entered.
                if (nextContext.ViewType == UIType.ShopView  || nextContext.ViewType == UIType.DiscountView) {
                    return;
                }
            }

            BaseContext prevContext = PeekOrNull();

            // Refresh or alloc view when contexts are equal
            if (prevContext != null && prevContext.GetType() == nextContext.GetType()) {
                // Pushing a context of the same runtime type as the top does not grow the stack.
                // The existing top view is fetched again with a layer refresh and re-entered with
                // the old context, so nextContext itself is not stored.
                BaseContext currentContext = prevContext;
                BaseView baseView = Singleton<UIManager>.Instance.GetSingleUI(currentContext.ViewType, true).GetComponent<BaseView>();

                baseView.SetContext(currentContext);
                baseView.OnEnter(currentContext);
                refreshLayer();
                return;
            }

            // 1. OnPause for current baseview in stack
            // else if contexts are not the same we need to alloc a view unless view stack is empty
            if (_contextStack.Count != 0) {
                BaseContext lastContext = prevContext;
                BaseView baseview = Singleton<UIManager>.Instance.GetSingleUI(lastContext.ViewType).GetComponent<BaseView>();
                baseview.SetContext(lastContext);

                baseview.OnPause(lastContext);
            }

            // 2. OnEnter for current baseview in stack
            _contextStack.Add(nextContext);

            // Alloc for next context
            GameObject newInstViewObj = Singleton<UIManager>.Instance.GetSingleUI(nextContext.ViewType, true);
            BaseView nextBaseView = newInstViewObj.GetComponent<BaseView>();

            // The context is assigned before OnEnter so that the view's hooks and UIPopSelf can
            // read it.
            nextBaseView.SetContext(nextContext);

            nextBaseView.OnEnter(nextContext);

            refreshLayer();
        }

        private BaseContext GetUIType (UIType uIType)
        {
            // Returns the first (lowest) context whose ViewType is this same UIType reference, or
            // null if there is none.
            return _contextStack.Find(s => { return s.ViewType == uIType; });
        }

        public void Pop (UIType uIType, bool needResume = true)
        {
            if (_contextStack.Count != 0) {
                BaseContext context = GetUIType(uIType);
                if (context != null) {
                    popPreContext = context;
                    _contextStack.Remove(context);

                    BaseView baseview = Singleton<UIManager>.Instance.GetSingleUI(context.ViewType).GetComponent<BaseView>();
                    baseview.SetContext(context);

                    baseview.OnExit(context);
                }
            }

            // This runs even when no matching context was found, so the current top is resumed and
            // its cutout is broadcast again regardless.
            if (_contextStack.Count != 0) {
                BaseContext lastContext = PeekOrNull();
                BaseView newForeView = Singleton<UIManager>.Instance.GetSingleUI(lastContext.ViewType).GetComponent<BaseView>();
                newForeView.SetContext(lastContext);

                if(needResume == true)
                    newForeView.OnResume(lastContext);

                if(newForeView is AnimateView){
                    AnimateView _animeView = (AnimateView)newForeView;

                    // For an AnimateView, the cutout event waits for the exit animation length.
                    // The handle is stored in _timer, and each such Pop overwrites that field.
                    _timer = Timer.Register(_animeView.GetExitAnimationLength(), () => {
                        Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_UPDATE_CUTOUT, new stUIEventParams
                         {
                            cutoutConfig_param1 = lastContext.ViewType.cutoutConfig
                        });
                    });
                }  else {
                    Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_UPDATE_CUTOUT, new stUIEventParams
                        {
                        cutoutConfig_param1 = lastContext.ViewType.cutoutConfig
                    });
                }

                refreshLayer();
            }
        }

        Timer _timer;

        /// <summary>
        /// If empty return null
        /// </summary>
        public BaseContext PeekOrNull ()
        {
            if (_contextStack.Count > 0)
                return _contextStack[_contextStack.Count - 1];
            else
                return null;

        }

        public void PopAll (List<UIType> ignores = null)
        {
            int bottomContextIdx = _contextStack.Count - 1;
            // Walks from the top of the stack down, popping each context by its ViewType; entries
            // whose ViewType appears in ignores stay on the stack.
            for (int i = bottomContextIdx; i >= 0; i--) {
                BaseContext context = _contextStack [i];
                if (ignores != null && ignores.Contains (context.ViewType)) {
                    continue;
                }
                Pop (context.ViewType);
            }
        }

        public bool IsTargetContext (BaseContext context)
        {
            BaseContext topContext = PeekOrNull ();
            // True when the top context has the same runtime type as context or derives from it;
            // false when the stack is empty.
            return (topContext != null && (topContext.GetType () == context.GetType () ||
                    topContext.GetType ().IsSubclassOf (context.GetType ())));
        }

        public int GetCount ()
        {
            return _contextStack.Count;
        }
    }
}
