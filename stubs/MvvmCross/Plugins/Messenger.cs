// Stand-in for the MvvmCross 4 Messenger plugin (MvvmCross.Plugins.Messenger): typed publish /
// subscribe. A weak subscription (the default) lives as long as its MvxSubscriptionToken is kept;
// a strong one until unsubscribed. Delivery is synchronous on the publishing thread.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Messenger
{
    public enum MvxReference
    {
        Weak,
        Strong
    }

    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            if (sender == null)
                throw new ArgumentNullException(nameof(sender));
            Sender = sender;
        }

        public object Sender { get; private set; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _disposeMe;
        private readonly object[] _dependentObjects;

        public MvxSubscriptionToken(Guid id, Action disposeMe, params object[] dependentObjects)
        {
            Id = id;
            _disposeMe = disposeMe;
            _dependentObjects = dependentObjects;
        }

        public Guid Id { get; private set; }

        public void Dispose()
        {
            _disposeMe();
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private class Subscription
        {
            public Guid Id;
            public Type MessageType;
            public string Tag;
            public Action<object, MvxMessage> Invoke;
            public object StrongAction;
            public WeakReference<object> WeakAction;

            public object Action
            {
                get
                {
                    object action;
                    if (StrongAction != null)
                        return StrongAction;
                    return WeakAction.TryGetTarget(out action) ? action : null;
                }
            }
        }

        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException(nameof(deliveryAction));
            var subscription = new Subscription
            {
                Id = Guid.NewGuid(),
                MessageType = typeof(TMessage),
                Tag = tag,
                Invoke = (action, message) => ((Action<TMessage>)action)((TMessage)message)
            };
            if (reference == MvxReference.Strong)
                subscription.StrongAction = deliveryAction;
            else
                subscription.WeakAction = new WeakReference<object>(deliveryAction);
            lock (_lock)
            {
                _subscriptions.Add(subscription);
            }
            return new MvxSubscriptionToken(subscription.Id, () => Unsubscribe(subscription.Id), deliveryAction);
        }

        private void Unsubscribe(Guid id)
        {
            lock (_lock)
            {
                _subscriptions.RemoveAll(s => s.Id == id);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            // Any subscriber whose message type the message's runtime type derives from receives
            // it, so subscribers to a base message get derived ones too; the library looks up only
            // subscribers of exactly TMessage, and a publish typed as plain MvxMessage reaches
            // none there.
            var messageType = message.GetType();
            List<KeyValuePair<Subscription, object>> deliveries;
            lock (_lock)
            {
                _subscriptions.RemoveAll(s => s.Action == null);
                deliveries = _subscriptions.Where(s => s.MessageType.IsAssignableFrom(messageType))
                    .Select(s => new KeyValuePair<Subscription, object>(s, s.Action))
                    .Where(d => d.Value != null).ToList();
            }
            foreach (var delivery in deliveries)
                delivery.Key.Invoke(delivery.Value, message);
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IMvxMessenger>())
                Mvx.ConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();
        }
    }
}
