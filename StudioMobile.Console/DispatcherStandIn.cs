using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

// Stand-in for the platform's dispatcher (IDispatcherProvider), through which Xamarin.Forms hands an
// element's work (its animations, bindings and layout) to the main thread. Work that a background
// thread posts for an element not shown yet waits until the renderer stand-in shows it: the app
// builds cells on background threads and starts their icons' animations there, and run at once the
// animation would change the icon on the main thread while the background thread still builds it.
namespace StudioMobile.ConsoleHost
{
    /// <summary>
    /// Gives each element a dispatcher that posts to the main-thread queue.
    /// </summary>
    internal sealed class DispatcherStandIn : IDispatcherProvider
    {
        static readonly ConditionalWeakTable<VisualElement, List<Action>> Waiting = new ConditionalWeakTable<VisualElement, List<Action>>();

        public IDispatcher GetDispatcher(object context)
        {
            return new ElementDispatcher(context as VisualElement);
        }

        /// <summary>
        /// Marks the element shown and posts the work that waited for it.
        /// </summary>
        internal static void Shown(VisualElement element)
        {
            List<Action> lstWaiting;
            element.IsPlatformEnabled = true;
            lock (Waiting)
            {
                if (!Waiting.TryGetValue(element, out lstWaiting))
                {
                    return;
                }
                Waiting.Remove(element);
            }
            foreach (Action action in lstWaiting)
            {
                MainThreadContext.Enqueue(action);
            }
        }

        sealed class ElementDispatcher : IDispatcher
        {
            readonly VisualElement _element;

            public ElementDispatcher(VisualElement element)
            {
                _element = element;
            }

            public bool IsInvokeRequired => !MainThreadContext.IsMainThread;

            public void BeginInvokeOnMainThread(Action action)
            {
                if (_element != null && IsInvokeRequired)
                {
                    lock (Waiting)
                    {
                        if (!_element.IsPlatformEnabled)
                        {
                            Waiting.GetOrCreateValue(_element).Add(action);
                            return;
                        }
                    }
                }
                MainThreadContext.Enqueue(action);
            }
        }
    }
}
