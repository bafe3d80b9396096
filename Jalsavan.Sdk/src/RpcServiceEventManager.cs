/*
 * Forwards a service's events to one IPC client. Subscribe resolves the service from the
 * container, then compiles a wrapper delegate that matches the event's signature and attaches it.
 * The wrapper is recorded per client, service and event, so Unsubscribe can detach that same
 * delegate. When the event fires, OnEventFired encodes the boxed arguments with protobuf into an
 * EventNotification and unicasts it to that client, in the layout RpcClientEventManager.Dispatch
 * reads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Threading;
using Privotec.Util;
using Privotec.Util.IPC;
using ProtoBuf;

namespace Jalsavan.Sdk {
	public class RpcServiceEventManager {
        /// <summary>
        /// Tuple keys compare by value, so a client holds at most one recorded wrapper per service
        /// event.
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<int /*client id*/, string /* service name */, string /* event name */>, Delegate> _activeSubscriptions;
        private readonly IServiceProvider _container;

        public RpcServiceEventManager(IServiceProvider Container) {
			this._activeSubscriptions = new ConcurrentDictionary<Tuple<int, string, string>, Delegate>();
			this._container = Container;
		}

		public void Subscribe(int clientId, string serviceName, string eventName) {
			var serviceInstance = GetServiceInstance(serviceName);
			var eventInfo = serviceInstance.GetType().GetEvent(eventName);
			if (eventInfo == null) throw new InvalidOperationException($"Event '{eventName}' not found on service '{serviceName}'.");

			var key = Tuple.Create(clientId, serviceName, eventName);
			var wrapperHandler = CreateWrapperDelegate(eventInfo, clientId, serviceName, eventName);
			eventInfo.AddEventHandler(serviceInstance, wrapperHandler);
			// The new wrapper is attached before the table is checked; on a repeat subscription
			// the previous wrapper is detached and replaced, leaving one attached.
			if (!_activeSubscriptions.TryAdd(key, wrapperHandler)) {
				if (_activeSubscriptions.TryRemove(key, out var oldHandler)) eventInfo.RemoveEventHandler(serviceInstance, oldHandler);
				_activeSubscriptions[key] = wrapperHandler; // 更新字典
			}
		}

		public void Unsubscribe(int clientId, string serviceName, string eventName) {
			var key = Tuple.Create(clientId, serviceName, eventName);
			if (_activeSubscriptions.TryRemove(key, out var wrapperHandler)) {
				// The instance is resolved again, so detaching works only if the container returns
				// the same instance as at Subscribe.
				var serviceInstance = GetServiceInstance(serviceName);
				var eventInfo = serviceInstance.GetType().GetEvent(eventName);
				eventInfo?.RemoveEventHandler(serviceInstance, wrapperHandler);
			}
		}

		private Delegate CreateWrapperDelegate(EventInfo eventInfo, int clientId, string serviceName, string eventName) {
			var handlerType = eventInfo.EventHandlerType;
			// One expression parameter per parameter of the delegate's Invoke method, so the
			// compiled lambda matches the event type exactly.
			var parameters = handlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();

			var methodInfo = typeof(RpcServiceEventManager).GetMethod(nameof(OnEventFired), BindingFlags.Instance | BindingFlags.NonPublic);
			var argsArrayExpr = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));

			var callExpr = Expression.Call(Expression.Constant(this), methodInfo, Expression.Constant(clientId), Expression.Constant(serviceName), Expression.Constant(eventName), argsArrayExpr);
			// For an EventHandler<T> event this compiles to (sender, e) =>
			// this.OnEventFired(clientId, serviceName, eventName, new object[] { sender, e }),
			// with the three values captured as constants.
			var lambda = Expression.Lambda(handlerType, callExpr, parameters);
			return lambda.Compile();
        }

        private void OnEventFired(int clientId, string serviceName, string eventName, object[] args) {
            try {
                var notification = new EventNotification { InterfaceName = serviceName, EventName = eventName, SerializedArgs = new System.Collections.Generic.List<byte[]>(args.Length), ArgumentTypeNames = new System.Collections.Generic.List<string>(args.Length) };
                foreach (var arg in args) {
                    // A null goes out as empty bytes with an empty type name, which the client
                    // side reads back as null.
                    if (arg == null) {
                        notification.SerializedArgs.Add(new byte[0]);
                        notification.ArgumentTypeNames.Add("");
                    }
                    else {
                        using var ms = new MemoryStream();
                        Serializer.Serialize(ms, arg);
                        notification.SerializedArgs.Add(ms.ToArray());
                        // The assembly-qualified name lets the receiver resolve the type with
                        // Type.GetType.
                        notification.ArgumentTypeNames.Add(arg.GetType().AssemblyQualifiedName);
                    }
				}
				var bytes = ModelConverters.SerializeToBytes(notification);
				IPCMessageDispatcher.UniCastToBu(new IPCDataRequest { DataType = IPCDataType.EventNotification, Content = bytes }, clientId);
			}
            catch (Exception ex) {
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(RpcServiceEventManager)+ "."+nameof(OnEventFired), "");
            }
        }

		private object GetServiceInstance(string serviceName) {
			// serviceName must be a name Type.GetType can resolve, such as a namespace-qualified
			// or assembly-qualified type name.
			var serviceType = Type.GetType(serviceName);
			if (serviceType == null) throw new InvalidOperationException($"Service type '{serviceName}' could not be loaded.");
			return _container.GetService(serviceType);
		}
	}
}
