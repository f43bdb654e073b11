// Stand-in for MvvmCross 5's Messenger plugin (MvvmCross.Plugins.Messenger): messages, weak subscriptions
// kept alive by their token, delivery on the publishing thread, and the plugin loader that registers it.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        readonly Action _unsubscribe;
        // Holds the delivery action so that a weak subscription lives as long as its token.
        readonly object _deliveryAction;

        internal MvxSubscriptionToken(Action unsubscribe, object deliveryAction)
        {
            _unsubscribe = unsubscribe;
            _deliveryAction = deliveryAction;
        }

        public void Dispose()
        {
            _unsubscribe();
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
        class Subscription
        {
            public WeakReference<object> Weak;
            public object Strong;

            public object Action
            {
                get
                {
                    object action = Strong;
                    if (action == null)
                        Weak.TryGetTarget(out action);
                    return action;
                }
            }
        }

        readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();
        readonly object _lock = new object();

        /// <summary>
        /// The tag is ignored in this stub, unlike MvvmCross, which keeps it on the subscription so
        /// subscriptions can be counted by tag.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
        {
            var subscription = reference == MvxReference.Strong
                ? new Subscription { Strong = deliveryAction }
                : new Subscription { Weak = new WeakReference<object>(deliveryAction) };
            lock (_lock)
            {
                List<Subscription> list;
                if (!_subscriptions.TryGetValue(typeof(TMessage), out list))
                    _subscriptions[typeof(TMessage)] = list = new List<Subscription>();
                list.Add(subscription);
            }
            return new MvxSubscriptionToken(() =>
            {
                lock (_lock)
                    _subscriptions[typeof(TMessage)].Remove(subscription);
            }, deliveryAction);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<TMessage>> actions;
            lock (_lock)
            {
                List<Subscription> list;
                if (!_subscriptions.TryGetValue(message.GetType(), out list))
                    return;
                list.RemoveAll(s => s.Action == null);
                actions = list.Select(s => s.Action).OfType<Action<TMessage>>().ToList();
            }
            foreach (var action in actions)
                action(message);
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IMvxMessenger>())
                Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
        }
    }
}
