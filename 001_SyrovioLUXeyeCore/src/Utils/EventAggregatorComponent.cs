using System;
using System.Collections.Generic;
using Prism.Events;
using Xamarin.Forms;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Utils
{
    /// <summary>
    /// Wraps a Prism event aggregator and records every token it hands out, so Dispose or
    /// UnsubscribeAll can drop all of this component's subscriptions at once.
    /// </summary>
    public class EventAggregatorComponent : IEventAggregatorComponent, IDisposable
    {
        #region Fields

        readonly IEventAggregator _aggregator;
        // This list holds the tokens of all subscriptions to be capable
        // to unsubscribe all.
        readonly List<SubscriptionToken> _subscriberList = new List<SubscriptionToken>(10);

        #endregion
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="EventAggregatorComponent"/> class.
        /// </summary>
        /// <param name="aggregator">Aggregator.</param>
        public EventAggregatorComponent(IEventAggregator aggregator)
        {
            _aggregator = aggregator;
        }

        #endregion
        #region Public interface

        /// <summary>
        /// Publish the specified event.
        /// </summary>
        public void Publish<TEvent>() where TEvent : PubSubEvent, new()
        {
            var messageQueue = GetMessageQueue<TEvent>();
            messageQueue.Publish();
        }

        /// <summary>
        /// Publish the specified event with the clients message.
        /// </summary>
        public void Publish<TEvent, TPayload>(TPayload message) 
			where TEvent : PubSubEvent<TPayload>, new()
        {
            var messageQueue = GetMessageQueue<TEvent>();
            messageQueue.Publish(message);
        }

        /// <summary>
        /// Subscribe action to the specified callback.
        /// </summary>
        public SubscriptionToken Subscribe<TEvent>(Action action, ThreadOption threadOption= ThreadOption.PublisherThread,
                                               bool keepSubscriberReferenceAlive = false) 
			where TEvent : PubSubEvent, new()
        {
            var messageQueue = GetMessageQueue<TEvent>();
            var token = messageQueue.Subscribe(action, threadOption, keepSubscriberReferenceAlive);
            lock (_subscriberList)
            {
                // The token is recorded under the lock so a concurrent Dispose cannot miss it or
                // change the list during the add.
                _subscriberList.Add(token);
				
            }
            return token;
        }

        /// <summary>
        /// Subscribes action of payload 'TPayLoad' to the specified callback.
        /// </summary>
        public SubscriptionToken Subscribe<TEvent, TPayload>(Action<TPayload> action, ThreadOption threadOption= ThreadOption.PublisherThread,
                                                         bool keepSubscriberReferenceAlive = false)
            where TEvent : PubSubEvent<TPayload>, new()
        {
            var messageQueue = GetMessageQueue<TEvent>();
            var token = messageQueue.Subscribe(action, threadOption, keepSubscriberReferenceAlive);
            lock (_subscriberList)
            {
                _subscriberList.Add(token);
            }
            return token;
        }

        /// <summary>
        /// Unsubscribe the specified action.
        /// </summary>
        public void Unsubscribe<TEvent>(Action action) where TEvent : PubSubEvent, new()
        {
            var messageQueue = GetMessageQueue<TEvent>();
            // Unsubscribing by delegate leaves the token in the list; a later Dispose then
            // disposes it again.
            messageQueue.Unsubscribe(action);
        }

        /// <summary>
        /// Unsubscribe action with payload TPayLoad from the specified callback.
        /// </summary>
        public void Unsubscribe<TEvent, TPayload>(Action<TPayload> action) where TEvent : PubSubEvent<TPayload>, new()
        {
            var messageQueue = GetMessageQueue<TEvent>();
            messageQueue.Unsubscribe(action);
        }

        /// <summary>
        /// Unsubscribe the specified token.
        /// </summary>
        public void Unsubscribe<TEvent>(SubscriptionToken token) 
			where TEvent : EventBase, new()
        {
            GetMessageQueue<TEvent>().Unsubscribe(token);
            lock (_subscriberList)
            {
                // Only the list is locked; the Prism unsubscribe above runs without it.
                _subscriberList.Remove(token);
            }
        }

        /// <summary>
        /// Unsubscribes all Action subscriptions
        /// </summary>
        public void UnsubscribeAll()
        {
            // Goes through Dispose so there is one teardown path; the component stays usable and
            // can subscribe again afterward.
            Dispose();
        }

        #endregion
        #region Private Methods

        TEvent GetMessageQueue<TEvent>() where TEvent : EventBase, new()
        {           
            // Prism returns the same event instance for a given type, so publish and subscribe
            // reach each other through it.
            return _aggregator.GetEvent<TEvent>();
        }
        #endregion

        #region IDisposable Support

       
        #region IDisposable implementation

        public void Dispose()
        {
            lock (_subscriberList)
            {
                // Disposing a token removes that subscription from its event.
                foreach (var token in _subscriberList)
                {
                    token.Dispose();
                }
                // Clear subscriber list
                _subscriberList.Clear();
            }
        }

        #endregion
        #endregion
    }
}
