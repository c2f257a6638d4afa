// Stand-in for MvvmCross 4 (MvvmCross.Platform.Core): the UI-thread dispatcher hook. When one is
// registered in Mvx, MvxNotifyPropertyChanged raises PropertyChanged through it.
using System;

namespace MvvmCross.Platform.Core
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action);
    }
}
