/*
 * Topic-based publish/subscribe relayed over AppService.ConsoleEvent. Publishing serializes the
 * event to JSON and hands it to ConsoleEvent. Incoming ConsoleEvent messages are matched by topic
 * to locally registered handlers. A lazily created single instance hooks OnRemoteEventReceived
 * once ConsoleEvent is non-null, and Publish and Subscribe retry that hook until it succeeds. Each
 * handler gets its own deserialization of the payload into the type argument of its Action<T>, and
 * runs outside the lock on a copied list.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Client-side Distributed Event Bus (Pub/Sub).
    /// Relays events through AppService.ConsoleEvent.
    /// </summary>
    public class DistributedEventBus
    {
        /// <summary>
        /// Created on the first read of Instance; the constructor tries to hook ConsoleEvent right
        /// away.
        /// </summary>
        private static DistributedEventBus _instance;
        public static DistributedEventBus Instance => _instance ?? (_instance = new DistributedEventBus());
        
        private readonly object _lockObj = new object();
        /// <summary>
        /// Maps each topic to its handlers; each Delegate is an Action&lt;T&gt; whose T decides how
        /// a payload is deserialized, and a present key always has at least one handler.
        /// </summary>
        private readonly Dictionary<string, List<Delegate>> _localSubscribers = new Dictionary<string, List<Delegate>>();
        /// <summary>
        /// Set only once the handler is attached; while it is false, EnsureInitialized calls
        /// Initialize again.
        /// </summary>
        private bool _isInitialized;

        private DistributedEventBus()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (_isInitialized) return;
            
            try
            {
                // Listen for events arriving through AppService.ConsoleEvent
                if (AppService.ConsoleEvent != null)
                {
                    AppService.ConsoleEvent.OnEventReceived += OnRemoteEventReceived;
                    _isInitialized = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"[DistributedEventBus] Initialization failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Publishes an event under the full name of its type.
        /// </summary>
        public void Publish<T>(T eventData)
        {
            // The type's full name is the topic, so Publish<Foo> reaches handlers added with
            // Subscribe<Foo> on the same type name.
            Publish(typeof(T).FullName, eventData);
        }

        /// <summary>
        /// Publishes an event with a specific topic.
        /// </summary>
        public void Publish<T>(string topic, T eventData)
        {
            EnsureInitialized();
            try
            {
                // Serialization or send failures, including ConsoleEvent still being null, are
                // logged and not thrown to the caller.
                var json = JsonHelper.SerializeObjectByModel(eventData);
                AppService.ConsoleEvent.PublishEvent(topic, json);
            }
            catch (Exception ex)
            {
                 LogHelper.Quote.LogError($"[DistributedEventBus] Publish error for topic {topic}: {ex.Message}");
            }
        }

        /// <summary>
        /// Subscribes to an event type.
        /// </summary>
        public void Subscribe<T>(Action<T> handler)
        {
            Subscribe(typeof(T).FullName, handler);
        }

        /// <summary>
        /// Subscribes to a specific topic.
        /// </summary>
        public void Subscribe<T>(string topic, Action<T> handler)
        {
            EnsureInitialized();
            if (handler == null) throw new ArgumentNullException(nameof(handler));

            lock (_lockObj)
            {
                if (!_localSubscribers.ContainsKey(topic))
                {
                    _localSubscribers[topic] = new List<Delegate>();
                }
                // The same handler added twice is stored twice and runs twice per event.
                _localSubscribers[topic].Add(handler);
            }
        }

        public void Unsubscribe<T>(Action<T> handler)
        {
            Unsubscribe(typeof(T).FullName, handler);
        }

        public void Unsubscribe<T>(string topic, Action<T> handler)
        {
            lock (_lockObj)
            {
                if (_localSubscribers.TryGetValue(topic, out var list))
                {
                    // List.Remove drops only the first matching entry, so a handler subscribed
                    // twice needs two calls; a topic left empty is removed from the table.
                    list.Remove(handler);
                    if (list.Count == 0)
                    {
                        _localSubscribers.Remove(topic);
                    }
                }
            }
        }

        private void OnRemoteEventReceived(string topic, string payload)
        {
            List<Delegate> handlers = null;
            lock (_lockObj)
            {
                if (_localSubscribers.TryGetValue(topic, out var list))
                {
                    // The copy lets handlers run outside the lock and keeps Subscribe or
                    // Unsubscribe calls made by a handler from altering this loop.
                    handlers = new List<Delegate>(list);
                }
            }

            if (handlers != null)
            {
                foreach (var handler in handlers)
                {
                    try
                    {
                        // For an Action<Foo> handler the generic argument is Foo, so the payload
                        // is deserialized with DeserializeObjectByString<Foo> and the result is
                        // passed to the handler.
                        var type = handler.GetType().GetGenericArguments()[0];
                         var deserializeMethod = typeof(JsonHelper).GetMethod(nameof(JsonHelper.DeserializeObjectByString))?.MakeGenericMethod(type);
                        if (deserializeMethod != null)
                        {
                            var eventData = deserializeMethod.Invoke(null, new object[] { payload });
                            handler.DynamicInvoke(eventData);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in one handler is logged, and the remaining handlers still
                        // run.
                        LogHelper.Quote.LogError($"[DistributedEventBus] Error handling event {topic}: {ex.Message}");
                    }
                }
            }
        }
        
        private void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                Initialize();
            }
        }
    }
}
