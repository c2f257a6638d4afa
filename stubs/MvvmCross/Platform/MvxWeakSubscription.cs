// Stand-in for MvvmCross 4 (MvvmCross.Platform.WeakSubscription): subscribing to PropertyChanged
// without the source keeping the listener alive; disposing the subscription unhooks it.
using System;
using System.ComponentModel;

namespace MvvmCross.Platform.WeakSubscription
{
    public class MvxNotifyPropertyChangedEventSubscription : IDisposable
    {
        private readonly WeakReference<INotifyPropertyChanged> _source;
        private readonly WeakReference<EventHandler<PropertyChangedEventArgs>> _handler;

        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler)
        {
            _source = new WeakReference<INotifyPropertyChanged>(source);
            _handler = new WeakReference<EventHandler<PropertyChangedEventArgs>>(handler);
            source.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EventHandler<PropertyChangedEventArgs> handler;
            if (_handler.TryGetTarget(out handler))
                handler(sender, e);
            else
                Dispose();
        }

        public void Dispose()
        {
            INotifyPropertyChanged source;
            if (_source.TryGetTarget(out source))
                source.PropertyChanged -= OnPropertyChanged;
        }
    }

    public static class MvxWeakSubscriptionExtensionMethods
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);
        }
    }
}
