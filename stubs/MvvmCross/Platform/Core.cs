// Stand-in for MvvmCross 4.x main-thread dispatching (MvvmCross.Platform.Core).
using System;

namespace MvvmCross.Platform.Core
{
    /// <summary>Runs an action on the UI thread; registered by the platform host. Without one, actions run inline.</summary>
    public interface IMvxMainThreadDispatcher
    {
        void RequestMainThreadAction(Action action);
    }

    internal static class MainThread
    {
        internal static void Run(Action action)
        {
            if (Mvx.TryResolve<IMvxMainThreadDispatcher>(out var dispatcher))
                dispatcher.RequestMainThreadAction(action);
            else
                action();
        }
    }
}
