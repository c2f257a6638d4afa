// Stand-in for MvvmCross 4 (MvvmCross.Platform.WeakSubscription): the namespace the app imports;
// nothing of it is called.

namespace MvvmCross.Platform.WeakSubscription
{
    /// <summary>Imported by the app, nothing of it is called.</summary>
    public class MvxNotifyPropertyChangedEventSubscription { }
}
