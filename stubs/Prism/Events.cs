// Stand-in for Prism 6 (Prism.Events): one shared event object per type, delivering each
// published payload to every subscriber, synchronously on the publishing thread.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var e))
                {
                    e = new TEventType();
                    events.Add(typeof(TEventType), e);
                }
                return (TEventType)e;
            }
        }
    }

    /// <summary>
    /// Subscribers are held strongly whatever keepSubscriberReferenceAlive says, so a subscription
    /// lives as long as its event.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Delegate> subscribers = new List<Delegate>();

        protected void AddSubscriber(Delegate action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            lock (subscribers)
            {
                subscribers.Add(action);
            }
        }

        protected IEnumerable<Delegate> Subscribers()
        {
            lock (subscribers)
            {
                return subscribers.ToArray();
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Gives back no token and offers no Unsubscribe, unlike Prism, so a subscription cannot be
        /// ended.
        /// </summary>
        public void Subscribe(Action action) => AddSubscriber(action);

        public void Subscribe(Action action, bool keepSubscriberReferenceAlive) => AddSubscriber(action);

        public void Publish()
        {
            foreach (Action action in Subscribers())
            {
                action();
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action) => AddSubscriber(action);

        public void Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) => AddSubscriber(action);

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> action in Subscribers())
            {
                action(payload);
            }
        }
    }
}
