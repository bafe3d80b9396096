/*
 * Client-side registry that routes event notifications to local handlers keyed by
 * "interface.event". Handlers for the same key are combined into one multicast delegate. Dispatch
 * decodes each protobuf argument by its type name and queues the delegate on the WPF dispatcher.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Privotec.Util;
using ProtoBuf;

namespace Jalsavan.Sdk {
	public class RpcClientEventManager {

		private static readonly ConcurrentDictionary<string, Delegate> _eventHandlers = new ConcurrentDictionary<string, Delegate>();

		public static void Register(string interfaceName, string eventName, Delegate handler) {
			var callKey = $"{interfaceName}.{eventName}";
			// Registering the same handler twice makes it run twice per notification.
			_eventHandlers.AddOrUpdate(callKey, handler, (key, existingHandler) => Delegate.Combine(existingHandler, handler));
        }

		public static void Unregister(string interfaceName, string eventName, Delegate handler) {
			var callKey = $"{interfaceName}.{eventName}";
			if (_eventHandlers.TryGetValue(callKey, out var existingHandler)) {
				var newHandler = Delegate.Remove(existingHandler, handler);
				// Delegate.Remove returns null once the last handler is gone, and the key is then
				// dropped; TryUpdate replaces the entry only if it still holds the delegate read
				// above.
				if (newHandler == null) _eventHandlers.TryRemove(callKey, out _);
				else _eventHandlers.TryUpdate(callKey, newHandler, existingHandler);
			}
		}

		public static void Dispatch(EventNotification notification) {
			var callKey = $"{notification.InterfaceName}.{notification.EventName}";
			if (_eventHandlers.TryGetValue(callKey, out var handler) && handler != null) {
				object[] args = null;
				if (notification.SerializedArgs != null && notification.SerializedArgs.Any()) {
					args = new object[notification.SerializedArgs.Count];
					for (int i = 0; i < args.Length; i++) {
						// An empty type name marks a null argument, matching how the service side
						// encodes nulls.
						if (string.IsNullOrEmpty(notification.ArgumentTypeNames[i])) {
							args[i] = null;
						}
						else {
							// Deserialization runs outside the try below, so a bad type name or
							// payload propagates to the caller.
							var type = Type.GetType(notification.ArgumentTypeNames[i]);
							using (var ms = new MemoryStream(notification.SerializedArgs[i])) {
								args[i] = Serializer.NonGeneric.Deserialize(type, ms);
							}
						}
					}
				}

				try {
					InvokeOnDispatcher(handler, args);
				}
				catch (FileNotFoundException) {
					// no WPF in this runtime (Mono): the handler runs on the receiving thread
					handler.DynamicInvoke(args);
				}
				catch (Exception ex) {
					LogHelper.Quote.LogError($"Error executing local event handler for '{notification.EventName}': {ex}");
				}
			}
		}

		/// <summary>
		/// InvokeAsync only queues the call, so handler exceptions surface on the dispatcher and
		/// not in Dispatch; with no Application.Current the handler does not run.
		/// </summary>
		private static void InvokeOnDispatcher(Delegate handler, object[] args) => Application.Current?.Dispatcher?.InvokeAsync(() => handler.DynamicInvoke(args));
    }
}
