// Stand-in for MvvmCross 4 (MvvmCross.Core.Views.IMvxView): a view that has a view model (the Android
// stand-in's Mvx activities and fragments implement it).
using MvvmCross.Core.ViewModels;

namespace MvvmCross.Core.Views
{
    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }
}
