/*
 * Executes RPC requests against services taken from a container and wraps the outcome in an
 * RpcResponse. A request names an interface type, a method and the method's parameter type names.
 * The matching method on the service's runtime type is found once and cached with a compiled
 * invoker, keyed by those three parts. Arguments are protobuf-deserialized per parameter type, the
 * method is invoked, and a Task result is awaited, unwrapped and serialized back. Any failure is
 * logged and returned as an error response instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Privotec.Util;
using ProtoBuf;

namespace Jalsavan.Sdk {
	public class RpcServiceRequestDispatcher {
		private sealed class MethodCacheEntry {
			public MethodInfo Method { get; set; }
			public Type[] ParameterTypes { get; set; }
			public Func<object, object[], object> Invoker { get; set; }
			/// <summary>
			/// Holds the Result property for Task&lt;T&gt; return types; it is null for void, for
			/// plain Task and for methods that return no task.
			/// </summary>
			public PropertyInfo TaskResultProperty { get; set; }
		}

		private readonly IServiceProvider _container;

		private readonly ConcurrentDictionary<string, MethodCacheEntry> _dicMethod =new ConcurrentDictionary<string, MethodCacheEntry>();
		private readonly ConcurrentDictionary<string, Type> _dicType = new ConcurrentDictionary<string, Type>();

		public RpcServiceRequestDispatcher(IServiceProvider Container) {
			_container = Container;
		}

		public Task<object> DispatchRequestAsync(byte[] requestBytes) {
			// A null array is treated as an empty payload.
			return DispatchRequestAsync(new ArraySegment<byte>(requestBytes ?? Array.Empty<byte>()));
		}

		public async Task<object> DispatchRequestAsync(ArraySegment<byte> requestBytes) {
			var rpcResonse = new RpcResponse();
			try {
				long startTs = Stopwatch.GetTimestamp();
				var rpcRequest = ModelConverters.ConvertBytesToModel<RpcRequest>(requestBytes);
				rpcRequest.ArgumentTypeNames = rpcRequest.ArgumentTypeNames ?? new List<string>();
				var serviceType = ResolveType(rpcRequest.InterfaceName);
				var serviceInstance = _container.GetService(serviceType);
				// Example: Svc.IFoo, Add, [System.Int32, System.Int32] gives the key
				// "Svc.IFoo+Add+System.Int32,System.Int32", so overloads get separate entries.
				var methodKey = $"{rpcRequest.InterfaceName}+{rpcRequest.MethodName}+{string.Join(",", rpcRequest.ArgumentTypeNames)}";
				if (!_dicMethod.TryGetValue(methodKey, out var methodCache)) {
					// Concurrent first calls may each build an entry; the last write wins, and the
					// entries are equivalent.
					methodCache = this.BuildMethodCacheEntry(serviceInstance.GetType(), rpcRequest);
					this._dicMethod[methodKey] = methodCache;
				}
				// The argument count comes from the request's type names, not from SerializedArgs;
				// a missing serialized slot is read from an empty stream.
				var arguments = new object[methodCache.ParameterTypes.Length];
				for (int i = 0; i < methodCache.ParameterTypes.Length; i++) {
					var parameterType = methodCache.ParameterTypes[i];
					byte[] serializedArg = Array.Empty<byte>();
					if (rpcRequest.SerializedArgs != null && rpcRequest.SerializedArgs.Count > i) serializedArg = rpcRequest.SerializedArgs[i];
					// An ArgumentIsNull flag overrides the serialized bytes and passes null.
					if (rpcRequest.ArgumentIsNull != null && rpcRequest.ArgumentIsNull.Count > i && rpcRequest.ArgumentIsNull[i]) {
						arguments[i] = null;
					}
					else {
						arguments[i] = Serializer.NonGeneric.Deserialize(parameterType, new MemoryStream(serializedArg));
					}
				}
				// Because the invoker is a compiled delegate, an exception from the service method
				// reaches the catch below without being wrapped.
				var returnValue = methodCache.Invoker(serviceInstance, arguments);
				if (returnValue is Task task) {
					await task.ConfigureAwait(false);
					// For a Task<int> that yields 5, this reads 5; for a plain Task the property
					// is null, and no result is sent.
					returnValue = methodCache.TaskResultProperty?.GetValue(task);
				}
				// A null or void result leaves Result and ResultTypeName unset.
				if (returnValue != null) {
					rpcResonse.ResultTypeName = returnValue.GetType().AssemblyQualifiedName;
					rpcResonse.Result = ModelConverters.SerializeToBytes(returnValue);
				}
				rpcResonse.IsError = false;
				// Example: 15,000,000 ticks at a Frequency of 10,000,000 gives 1500 ms, which is
				// logged as slow.
				long elapsedMs = (Stopwatch.GetTimestamp() - startTs) * 1000L / Stopwatch.Frequency;
				if (elapsedMs > 1000L) LogHelper.Quote.LogWarn($"RpcServiceRequestDispatcher DispatchRequestAsync slow:{methodKey}, elapsed:{elapsedMs}ms");
			}
			catch (Exception ex) {
				LogHelper.Quote.LogError(ex.ToString());
				rpcResonse.IsError = true;
				rpcResonse.ErrorMsg = ex.Message;
			}
			return rpcResonse;
		}

		private MethodCacheEntry BuildMethodCacheEntry(Type serviceType, RpcRequest rpcRequest) {
			var parameterTypes = new Type[rpcRequest.ArgumentTypeNames.Count];
			for (int i = 0; i < parameterTypes.Length; i++) parameterTypes[i] = this.ResolveType(rpcRequest.ArgumentTypeNames[i]);
			// The method is looked up on the concrete service type, not on the requested interface
			// type.
			var methodInfo = serviceType.GetMethod(rpcRequest.MethodName, parameterTypes);
			if (methodInfo == null) {
				var methodSignature = $"{rpcRequest.MethodName}({string.Join(",", rpcRequest.ArgumentTypeNames)})";
				throw new MissingMethodException($"Method '{methodSignature}' not found.");
			}
			return new MethodCacheEntry { Method = methodInfo, ParameterTypes = parameterTypes, Invoker = BuildInvoker(methodInfo), TaskResultProperty = typeof(Task).IsAssignableFrom(methodInfo.ReturnType) && methodInfo.ReturnType != typeof(Task) ? methodInfo.ReturnType.GetProperty("Result") : null };
		}

		private Type ResolveType(string typeName) {
			// A factory that throws stores nothing, so an unresolvable name is looked up again on
			// every request.
			return this._dicType.GetOrAdd(typeName, name => {
				var type = Type.GetType(name);
				if (type == null) { throw new TypeLoadException("Could not resolve type:" + name); }
				return type;
			});
		}

		private static Func<object, object[], object> BuildInvoker(MethodInfo method) {
			var serviceParameter = Expression.Parameter(typeof(object), "service");
			var argsParameter = Expression.Parameter(typeof(object[]), "args");
			var parameters = method.GetParameters();
			var argumentExpressions = new Expression[parameters.Length];
			for (int i = 0; i < parameters.Length; i++) {
				var indexExpression = Expression.ArrayIndex(argsParameter, Expression.Constant(i));
				// Convert unboxes value types, so a null argument for a value-type parameter fails
				// at invocation.
				argumentExpressions[i] = Expression.Convert(indexExpression, parameters[i].ParameterType);
			}

			var callExpression = Expression.Call(Expression.Convert(serviceParameter, method.DeclaringType), method, argumentExpressions);
			// Example: int Add(int a, int b) compiles to (service, args) =>
			// (object)((Decl)service).Add((int)args[0], (int)args[1]); a void method returns null.
			if (method.ReturnType == typeof(void)) return Expression.Lambda<Func<object, object[], object>>(Expression.Block(callExpression, Expression.Constant(null, typeof(object))), serviceParameter, argsParameter).Compile();
			return Expression.Lambda<Func<object, object[], object>>(Expression.Convert(callExpression, typeof(object)), serviceParameter, argsParameter).Compile();
		}
	}
}
