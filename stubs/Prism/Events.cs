// Stand-in for Prism.Events (Prism 6.3): the event aggregator and its publish/subscribe events.
// GetEvent<T>() gives one shared event object per type. A subscription keeps only a weak
// reference to its delegate's target unless keepSubscriberReferenceAlive is true; a collected
// subscriber's subscription is dropped. Handlers run on the publisher's thread, the UI thread
// (through the MvvmCross stand-in's main-thread dispatch)
// or a pool thread, as the subscription's ThreadOption says.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Platform.Core;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>Disposing the token ends its subscription.</summary>
    public class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> _unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            var unsubscribe = _unsubscribe;
            _unsubscribe = null;
            unsubscribe?.Invoke(this);
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Token == token);
        }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            var token = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions)
                _subscriptions.Add(new Subscription(token, action, threadOption, keepSubscriberReferenceAlive));
            return token;
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                var subscription = _subscriptions.FirstOrDefault(s => s.Matches(action));
                if (subscription != null)
                    _subscriptions.Remove(subscription);
            }
        }

        protected void InternalPublish(params object[] arguments)
        {
            var handlers = new List<(Delegate Action, ThreadOption ThreadOption)>();
            lock (_subscriptions)
            {
                foreach (var subscription in _subscriptions.ToList())
                {
                    var action = subscription.GetAction();
                    if (action == null)
                        _subscriptions.Remove(subscription);
                    else
                        handlers.Add((action, subscription.ThreadOption));
                }
            }

            // Handlers run outside the lock, so they may subscribe or unsubscribe.
            foreach (var handler in handlers)
            {
                var action = handler.Action;
                switch (handler.ThreadOption)
                {
                    case ThreadOption.UIThread:
                        // In this stub a UIThread handler goes through the MvvmCross main-thread
                        // dispatch, and subscribing with UIThread never fails. Prism instead posts
                        // the handler to the SynchronizationContext that the event aggregator
                        // captured when it was built, and throws on a UIThread subscription when
                        // that context is missing.
                        MvxMainThread.Run(() => action.DynamicInvoke(arguments));
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action.DynamicInvoke(arguments));
                        break;
                    default:
                        Invoke(action, arguments);
                        break;
                }
            }
        }

        private static void Invoke(Delegate action, object[] arguments)
        {
            try
            {
                action.DynamicInvoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private class Subscription
        {
            private readonly Delegate _strongAction;
            private readonly WeakReference _weakTarget;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(SubscriptionToken token, Delegate action, ThreadOption threadOption, bool keepAlive)
            {
                Token = token;
                ThreadOption = threadOption;
                _method = action.Method;
                _delegateType = action.GetType();
                // A static method has no target to hold weakly.
                if (keepAlive || action.Target == null)
                    _strongAction = action;
                else
                    _weakTarget = new WeakReference(action.Target);
            }

            public SubscriptionToken Token { get; }

            public ThreadOption ThreadOption { get; }

            /// <summary>The delegate, or null when its target has been collected.</summary>
            public Delegate GetAction()
            {
                if (_strongAction != null)
                    return _strongAction;
                var target = _weakTarget.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }

            public bool Matches(Delegate action)
            {
                var target = _strongAction != null ? _strongAction.Target : _weakTarget.Target;
                return action.Method == _method && Equals(action.Target, target);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false);
        }

        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);
        }

        public virtual void Unsubscribe(Action subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public virtual void Publish()
        {
            InternalPublish();
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public virtual void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }
    }
}
