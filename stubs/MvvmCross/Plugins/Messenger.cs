// Stand-in for the MvvmCross 4.x messenger plugin (MvvmCross.Plugins.Messenger): publish and subscribe by
// message type; a subscription lasts until its token is unsubscribed or disposed.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform.Core;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            if (sender == null)
                throw new ArgumentNullException(nameof(sender));
            Sender = sender;
        }

        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        readonly Action _unsubscribe;

        internal MvxSubscriptionToken(Action unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            _unsubscribe();
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>Delivers each published message to the subscribers of its type, in the order they subscribed.</summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        /// <summary>
        /// Subscriptions hold their delivery actions strongly and end only through their token,
        /// unlike the MvvmCross hub, which by default keeps weak references and drops a
        /// subscription once its token is garbage collected.
        /// </summary>
        readonly List<(MvxSubscriptionToken Token, Type Type, Action<MvxMessage> Deliver)> _subscriptions =
            new List<(MvxSubscriptionToken, Type, Action<MvxMessage>)>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            return Add(typeof(TMessage), message => deliveryAction((TMessage)message));
        }

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            return Add(typeof(TMessage), message => MainThread.Run(() => deliveryAction((TMessage)message)));
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage
        {
            token.Dispose();
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<MvxMessage>> receivers;
            lock (_subscriptions)
                receivers = _subscriptions.Where(s => s.Type.IsInstanceOfType(message)).Select(s => s.Deliver).ToList();
            foreach (var deliver in receivers)
                deliver(message);
        }

        MvxSubscriptionToken Add(Type type, Action<MvxMessage> deliver)
        {
            MvxSubscriptionToken token = null;
            token = new MvxSubscriptionToken(() =>
            {
                lock (_subscriptions)
                    _subscriptions.RemoveAll(s => s.Token == token);
            });
            lock (_subscriptions)
                _subscriptions.Add((token, type, deliver));
            return token;
        }
    }
}
