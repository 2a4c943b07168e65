/*
 * Disposable contract over Prism pub/sub events, with and without payload. Subscriptions run on
 * the publisher's thread by default and do not keep the subscriber alive unless asked. Each
 * subscription returns a token and can be removed by action, by token or all at once.
 */
using System;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IEventAggregatorComponent : IDisposable
    {
        void Publish<TEvent>() where TEvent : PubSubEvent,new();

        void Publish<TEvent,TPayload>(TPayload message) where TEvent : PubSubEvent<TPayload>,new();

        SubscriptionToken Subscribe<TEvent>(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) where TEvent : PubSubEvent, new();

        SubscriptionToken Subscribe<TEvent,TPayload>(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) where TEvent : PubSubEvent<TPayload>,new();

        void Unsubscribe<TEvent>(Action action) where TEvent : PubSubEvent, new();

        void Unsubscribe<TEvent,TPayload>(Action<TPayload> action) where TEvent : PubSubEvent<TPayload>,new();

        /// <summary>
        /// Removal by token accepts any EventBase, so it covers events with and without a payload.
        /// </summary>
        void Unsubscribe<TEvent>(SubscriptionToken token) where TEvent : EventBase,new();

        void UnsubscribeAll();
    }
}
