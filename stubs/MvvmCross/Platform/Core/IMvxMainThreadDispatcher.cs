// Stand-in for MvvmCross 5's MvvmCross.Platform.Core.IMvxMainThreadDispatcher: the platform registers one to
// run view-model work on its UI thread; without one the work runs at once on the calling thread.
using System;

namespace MvvmCross.Platform.Core
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action);
    }
}
