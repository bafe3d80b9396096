/*
 * Implements an interface T by forwarding its calls to the process whose PID is
 * IPCMessageDispatcher.DataAppPID, through SharedMemoryIPCChannel. DispatchProxy routes every
 * interface member to Invoke. Invoke sends event add/remove accessors to reference-counted
 * subscription handling and other methods to a blocking or Task-based path. Both paths describe
 * the call as an RpcRequest holding the interface name, method name, protobuf-serialized
 * arguments, their declared type names and null flags. That request is serialized with
 * ModelConverters and sent with the data type and timeout fixed at Create. The RpcResponse Result
 * bytes are decoded to the declared return type, and a timeout yields a substitute value instead
 * of an exception.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Text.Json;
using Flight.Base;
using Privotec.Util;
using Privotec.Util.IPC;
using ProtoBuf;

namespace Jalsavan.Sdk
{
    #region 泛型调用类

    /// <summary>
    /// 代表 ServiceProxy 用于解释代理方法的缓存类
    /// </summary>
    public class ServiceProxy<T> : DispatchProxy where T : class
    {
        /// <summary>
        /// 创建一个代理对象
        /// </summary>
        /// <returns></returns>
        public static T Create(string interfaceName, IPCDataType dataType = IPCDataType.RpcCall, int ipcTimeout = 3000)
        {
            // DispatchProxy builds the proxy through a parameterless constructor, so the interface
            // name, data type and timeout are assigned to the new instance afterwards. T must be
            // an interface for Create to succeed.
            var proxy = Create<T, ServiceProxy<T>>() as ServiceProxy<T>;
            proxy._interfaceFullName = interfaceName;
            proxy._dataType = dataType;
            proxy._ipcTimeout = ipcTimeout;
            return proxy as T;
        }

        // 实例成员：当前代理实例的接口名称与IPC数据类型
        private string _interfaceFullName;
        /// <summary>
        /// Sent as the DataType of every method call. Event subscription requests always use
        /// IPCDataType.EventSubscription instead.
        /// </summary>
        private IPCDataType _dataType;

        // IPC 超时时间 (可选并可通过 Create 赋值)
        private int _ipcTimeout;

        // 事件订阅追踪器
        private readonly ConcurrentDictionary<string, int> _subscriptionTracker = new();

        /// <summary>
        /// 目标进程PID
        /// </summary>
        private readonly int DstPID = IPCMessageDispatcher.DataAppPID;

        /// <summary>
        /// 方法解释缓存
        /// </summary>
        private readonly ConcurrentDictionary<MethodInfo, ProxyMethodCacheEntry> _methodCache = new();

        /// <summary>
        /// 方法生成时需要的数据
        /// </summary>
        private sealed class ProxyMethodCacheEntry
        {
            /// <summary>
            /// Reflection data for one interface method, built once per proxy instance by
            /// GetMethodCacheEntry.
            /// </summary>
            public ParameterInfo[] Parameters { get; set; }
            /// <summary>
            /// AssemblyQualifiedName of each declared parameter type, in parameter order.
            /// </summary>
            public string[] ArgumentTypeNames { get; set; }
            public Type ReturnType { get; set; }
            /// <summary>
            /// The T of a Task&lt;T&gt; return type, or null for any other return type.
            /// </summary>
            public Type AsyncResultType { get; set; }
        }

        /// <summary>
        /// 处理主入口方法，这玩意用来调用进程间RPC通信。
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            // Event accessors are recognized by name alone. Any interface method whose name starts
            // with add_ or remove_ takes the subscription path and returns null.
            bool isSubscribe = targetMethod.Name.StartsWith("add_");
            bool isUnsubscribe = targetMethod.Name.StartsWith("remove_");
            if (isSubscribe || isUnsubscribe)
            {
                // 事件订阅处理
                HandleEventSubscription(targetMethod, args, isSubscribe);
                return null;
            }
            else
            {
                // IsAssignableFrom matches both Task and Task<T>. Everything else, including void,
                // goes through the blocking path.
                if (typeof(Task).IsAssignableFrom(targetMethod.ReturnType))
                {
                    return InvokeAsync(targetMethod, args);
                }
                else
                {
                    return InvokeSync(targetMethod, args);
                }
            }
        }

        /// <summary>
        /// 同步方法.
        /// </summary>
        private object InvokeSync(MethodInfo method, object[] args)
        {
            // Stopwatch ticks are taken around each stage and turned into milliseconds as ticks *
            // 1000 / Frequency. For example, 25,000,000 ticks at a frequency of 10,000,000 give
            // 2500 ms.
            var t0 = Stopwatch.GetTimestamp();
            var methodCacheEntry = GetMethodCacheEntry(method);
            SerializeArguments(args, methodCacheEntry, out var serializedArgs, out var argumentTypeNames, out var argumentIsNull);
            var rpcRequest = new RpcRequest
            {
                InterfaceName = this._interfaceFullName,
                MethodName = method.Name,
                SerializedArgs = serializedArgs,
                ArgumentTypeNames = argumentTypeNames,
                ArgumentIsNull = argumentIsNull
            };

            // If serialization fails this is an empty array, and it is still sent.
            var bytesForPass = ModelConverters.SerializeToBytes(rpcRequest);
            var t1 = Stopwatch.GetTimestamp();
            var serializeTimeMs = (t1 - t0) * 1000 / Stopwatch.Frequency;

            var dataRequest = new IPCDataRequest
            {
                DstID = this.DstPID,
                DataType = this._dataType,
                RequestID = Interlocked.Increment(ref IPCMessageDispatcher.RequestID),
                Content = bytesForPass,
                TimeOut = this._ipcTimeout,
                CreatedQpc = Stopwatch.GetTimestamp() // 记录创建时间戳
            };
            // The caller waits here for the reply. A reply flagged IsTimeOutResponse is handled
            // below without decoding the body.
            var returnIpcInfo = SharedMemoryIPCChannel.IPCRequest(dataRequest);
            var t2 = Stopwatch.GetTimestamp();
            var ipcTimeMs = (t2 - t1) * 1000 / Stopwatch.Frequency;

            var returnType = methodCacheEntry.ReturnType;

            if (returnIpcInfo.IsTimeOutResponse)
            {
                // A timeout returns a substitute value instead of throwing. For example, a
                // ResultInfo return type gets error -1, and void gets null.
                return HandleAsyncTimeout(returnType);
            }

            // A null Body is replaced by an empty array before the RpcResponse is decoded.
            var response = ModelConverters.ConvertBytesToModel<RpcResponse>(returnIpcInfo.Body == null ? new byte[0] : returnIpcInfo.Body.ToArray());
            var t3 = Stopwatch.GetTimestamp();
            var deserializeTimeMs = (t3 - t2) * 1000 / Stopwatch.Frequency;

            // Slow calls are logged with a per-stage breakdown when IPC exceeds 1000 ms or either
            // serialization step exceeds 100 ms.
            if (ipcTimeMs > 1000 || serializeTimeMs > 100 || deserializeTimeMs > 100)
            {
                string typeList = string.Join("|", rpcRequest.ArgumentTypeNames);
                LogHelper.Quote.LogWarn($"ServiceProxy breakdown:{_interfaceFullName},{method.Name},{typeList},serialize:{serializeTimeMs}ms,ipc:{ipcTimeMs}ms,deserialize:{deserializeTimeMs}ms, RequestID:{dataRequest.RequestID}, window={IPCMessageDispatcher.CurrentWindowId}, dst=happ:{DstPID}:data");
            }

            if (returnType == typeof(void))
            {
                return null;
            }
            else if (response.Result == null)
            {
                // A reply without Result gives null for any non-void return type.
                return null;
            }
            else
            {
                // The return type is known only at run time, so the non-generic protobuf-net API
                // decodes Result with it.
                var out_info = Serializer.NonGeneric.Deserialize(returnType, new MemoryStream(response.Result));
                return out_info;
            }
        }

        /// <summary>
        /// 异步方法.
        /// </summary>
        private object InvokeAsync(MethodInfo method, object[] args)
        {
            // The request is built the same way as in InvokeSync. The reply is delivered through a
            // TaskCompletionSource that is completed in a continuation on the default scheduler.
            var methodCacheEntry = GetMethodCacheEntry(method);
            SerializeArguments(args, methodCacheEntry, out var serializedArgs, out var argumentTypeNames, out var argumentIsNull);
            var rpcRequest = new RpcRequest
            {
                InterfaceName = this._interfaceFullName,
                MethodName = method.Name,
                SerializedArgs = serializedArgs,
                ArgumentTypeNames = argumentTypeNames,
                ArgumentIsNull = argumentIsNull
            };

            // For a plain Task the reply body is never decoded. The task only signals that the
            // call finished.
            if (methodCacheEntry.ReturnType == typeof(Task))
            {
                byte[] bytesForPassAsync = ModelConverters.SerializeToBytes(rpcRequest);
                var dataRequest = new IPCDataRequest
                {
                    DstID = this.DstPID,
                    DataType = this._dataType,
                    RequestID = Interlocked.Increment(ref IPCMessageDispatcher.RequestID),
                    Content = bytesForPassAsync,
                    TimeOut = this._ipcTimeout,
                    CreatedQpc = Stopwatch.GetTimestamp() // 记录创建时间戳
                };
                var tcs = new TaskCompletionSource<object>();
                SharedMemoryIPCChannel.IPCRequestAsync(dataRequest).ContinueWith(ipcTask =>
                {
                    if (ipcTask.IsFaulted)
                    {
                        // The inner exception is passed on so the awaiting caller sees the
                        // original error instead of an AggregateException.
                        tcs.SetException(ipcTask.Exception.InnerException);
                    }
                    else if (ipcTask.IsCanceled)
                    {
                        tcs.SetCanceled();
                    }
                    else
                    {
                        var response = ipcTask.Result;
                        // Time is measured from CreatedQpc. A null or timed-out reply is not
                        // timed. In every case that is neither faulted nor cancelled the task
                        // completes successfully, including after a timeout.
                        if (response != null && !response.IsTimeOutResponse)
                        {
                            var t2 = Stopwatch.GetTimestamp();
                            var ipcTimeMs = (t2 - dataRequest.CreatedQpc) * 1000 / Stopwatch.Frequency;
                            if(ipcTimeMs > 1000)
                                LogHelper.Quote.LogWarn($"ServiceProxy async breakdown:{_interfaceFullName},{method.Name},ipc:{ipcTimeMs}ms, RequestID:{dataRequest.RequestID}, window={IPCMessageDispatcher.CurrentWindowId}, dst=happ:{DstPID}:data");
                        }
                        tcs.SetResult(null);
                    }
                }, TaskScheduler.Default);

                return tcs.Task;
            }

            // Task<T> needs a TaskCompletionSource<T> whose T is known only at run time. It is
            // therefore created and completed through reflection, and its Task property is what
            // the caller receives.
            var resultType = methodCacheEntry.AsyncResultType;
            var tcsType = typeof(TaskCompletionSource<>).MakeGenericType(resultType);
            var completionSource = Activator.CreateInstance(tcsType);
            var taskProperty = tcsType.GetProperty("Task");
            object task = taskProperty.GetValue(completionSource);

            var bytesForPass = ModelConverters.SerializeToBytes(rpcRequest);


            SharedMemoryIPCChannel.IPCRequestAsync(new IPCDataRequest
            {
                DstID = this.DstPID,
                DataType = this._dataType,
                RequestID = Interlocked.Increment(ref IPCMessageDispatcher.RequestID),
                Content = bytesForPass,
                TimeOut = this._ipcTimeout,
                CreatedQpc = Stopwatch.GetTimestamp() // 记录创建时间戳
            }).ContinueWith(ipcTask =>
            {
                try
                {
                    if (ipcTask.IsFaulted)
                    {
                        var setExceptionMethod = tcsType.GetMethod("SetException", new[] { typeof(Exception) });
                        setExceptionMethod.Invoke(completionSource, new object[] { ipcTask.Exception.InnerException });
                    }
                    else if (ipcTask.IsCanceled)
                    {
                        var setCanceledMethod = tcsType.GetMethod("SetCanceled");
                        setCanceledMethod.Invoke(completionSource, null);
                    }
                    else
                    {
                        var returnInfo = ipcTask.Result;
                        // On timeout the task completes with the substitute value, not with an
                        // exception. HandleAsyncTimeout unwraps Task<T> to T itself.
                        if (returnInfo.IsTimeOutResponse)
                        {
                            tcsType.GetMethod("SetResult").Invoke(completionSource, new object[] { HandleAsyncTimeout(methodCacheEntry.ReturnType) });
                            return;
                        }
                        var returnInfoBody = returnInfo.Body == null ? new byte[0] : returnInfo.Body.ToArray();
                        var response = ModelConverters.ConvertBytesToModel<RpcResponse>(returnInfoBody);

                        object resultValue = null;
                        // Without a Result the task completes with null. When SetResult is invoked
                        // through reflection, that null becomes the default value for a value-type
                        // T.
                        if (response.Result != null)
                        {
                            resultValue = Serializer.NonGeneric.Deserialize(resultType, new MemoryStream(response.Result));
                        }

                        var setResultMethod = tcsType.GetMethod("SetResult");
                        setResultMethod.Invoke(completionSource, new object[] { resultValue });
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the continuation faults the task, including one from decoding
                    // or from the reflective calls. TrySetException is used because the source may
                    // already be completed.
                    var setExceptionMethod = tcsType.GetMethod("TrySetException", new[] { typeof(Exception) });
                    setExceptionMethod.Invoke(completionSource, new object[] { ex });
                }
            }, TaskScheduler.Default);

            // Returned as object. DispatchProxy hands it back as the Task<T> that the interface
            // declares.
            return task;
        }

        /// <summary>
        /// 处理事件订阅
        /// </summary>
        private void HandleEventSubscription(MethodInfo targetMethod, object[] args, bool isSubscribe)
        {
            // The event name is the accessor name without its prefix. For example,
            // add_PriceChanged gives PriceChanged.
            string eventName = isSubscribe
                ? targetMethod.Name.Substring("add_".Length)
                : targetMethod.Name.Substring("remove_".Length);

            // args[0] is the delegate passed to += or -=.
            var handler = (Delegate)args[0];
            // Counts are kept per proxy instance and per interface.event key.
            var eventKey = $"{_interfaceFullName}.{eventName}";

            // Every handler is registered or unregistered with RpcClientEventManager. The remote
            // side, however, hears only of the first subscription and of the removal that brings
            // the count to zero. For example, two adds give counts 1 and 2 with one request, and
            // two removes give 1 and then 0, which sends the unsubscribe.
            if (isSubscribe)
            {
                // 增加订阅计数
                int count = _subscriptionTracker.AddOrUpdate(eventKey, 1, (key, oldValue) => oldValue + 1);

                // 注册到全局管理器
                RpcClientEventManager.Register(_interfaceFullName, eventName, handler);

                // 只在第一次订阅时发送请求
                if (count == 1)
                {
                    SendEventSubscriptionRequest(_interfaceFullName, eventName, isSubscribe);
                }
            }
            else
            {
                // 减少订阅计数
                int count = _subscriptionTracker.AddOrUpdate(eventKey, 0, (key, oldValue) => Math.Max(0, oldValue - 1));

                // 从全局管理器注销
                RpcClientEventManager.Unregister(_interfaceFullName, eventName, handler);

                // 只在最后一次取消订阅时发送请求
                if (count == 0)
                {
                    // The count is clamped at zero. A removal for a key never added, or an extra
                    // removal, therefore also sees 0 and sends another unsubscribe request.
                    SendEventSubscriptionRequest(_interfaceFullName, eventName, isSubscribe);
                }
            }
        }


        #region 方法支持

        /// <summary>
        /// Entries are cached per proxy instance by MethodInfo. Under concurrent first calls the
        /// factory may run more than once, but only one entry is kept.
        /// </summary>
        private ProxyMethodCacheEntry GetMethodCacheEntry(MethodInfo method)
        {
            return _methodCache.GetOrAdd(method, m =>
            {
                var parameters = m.GetParameters();
                var argumentTypeNames = new string[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    // The receiver gets the declared parameter type, not the runtime type of the
                    // argument.
                    argumentTypeNames[i] = parameters[i].ParameterType.AssemblyQualifiedName;
                }

                var returnType = m.ReturnType;
                // For example, Task<ResultInfo> yields ResultInfo, while Task, void or any
                // non-task type yields null.
                var asyncResultType = returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>)
                    ? returnType.GetGenericArguments()[0]
                    : null;

                return new ProxyMethodCacheEntry
                {
                    Parameters = parameters,
                    ArgumentTypeNames = argumentTypeNames,
                    ReturnType = returnType,
                    AsyncResultType = asyncResultType
                };
            });
        }

        /// <summary>
        /// Produces three parallel lists of equal length, one entry per argument in order. A null
        /// args array gives three empty lists.
        /// </summary>
        private static void SerializeArguments(object[] args, ProxyMethodCacheEntry methodCacheEntry, out List<byte[]> serializedArgs, out List<string> argumentTypeNames, out List<bool> argumentIsNull)
        {
            int len = args != null ? args.Length : 0;
            serializedArgs = new List<byte[]>(len);
            argumentTypeNames = new List<string>(len);
            argumentIsNull = new List<bool>(len);

            for (int i = 0; i < len; i++)
            {
                var arg = args[i];
                bool isNull = (arg == null);
                if (isNull)
                {
                    // A null argument becomes empty bytes plus a true null flag. protobuf-net also
                    // writes zero bytes for an object whose fields all hold defaults, so the bytes
                    // alone could not tell the two apart.
                    serializedArgs.Add(Array.Empty<byte>());
                }
                else
                {
                    using var stream = new MemoryStream();
                    Serializer.Serialize(stream, arg);
                    serializedArgs.Add(stream.ToArray());
                }
                // Indexes the cached names by argument position, so args must match the method's
                // parameter count, as DispatchProxy supplies it.
                argumentTypeNames.Add(methodCacheEntry.ArgumentTypeNames[i]);
                argumentIsNull.Add(isNull);
            }
        }

        /// <summary>
        /// 发送事件订阅请求
        /// </summary>
        private void SendEventSubscriptionRequest(string interfaceName, string eventName, bool isSubscribe)
        {
            // Asks the remote side to start or stop delivering one event of one interface.
            var request = new EventSubscriptionRequest
            {
                InterfaceName = interfaceName,
                EventName = eventName,
                IsSubscribe = isSubscribe
            };

            byte[] bytesForPass = ModelConverters.SerializeToBytes(request);

            // No TimeOut is set, so the request carries IPCDataRequest's default. The returned
            // task is discarded, so the subscriber never learns whether the request succeeded.
            var dataRequest = new IPCDataRequest
            {
                DstID = this.DstPID,
                DataType = IPCDataType.EventSubscription,
                RequestID = Interlocked.Increment(ref IPCMessageDispatcher.RequestID),
                Content = bytesForPass,
                CreatedQpc = Stopwatch.GetTimestamp() // 记录创建时间戳
            };

            // 异步发送，不阻塞订阅操作
            _ = SharedMemoryIPCChannel.IPCRequestAsync(dataRequest).ConfigureAwait(false);
        }

        /// <summary>
        /// 处理同步调用时的超时
        /// </summary>
        private object HandleAsyncTimeout(Type returnType)
        {
            // 获取实际返回类型（如Task<T>中的T）
            var targetType = returnType.IsGenericType &&
                             returnType.GetGenericTypeDefinition() == typeof(Task<>)
                           ? returnType.GetGenericArguments()[0]
                           : returnType;

            // Task或Void返回null
            if (targetType == typeof(Task) || targetType == typeof(void))
            {
                // Used by both the blocking and the Task<T> paths. For Task<ResultInfo> the target
                // becomes ResultInfo, while Task and void need no value.
                return null;
            }

            // 处理值类型或System.Object类型
            return GetTimeoutRetureValueForType(targetType);
        }

        /// <summary>
        /// 获取超时时的默认返回值
        /// </summary>
        private object GetTimeoutRetureValueForType(Type targetType)
        {
            // 处理固定返回类型
            if (targetType == typeof(ResultInfo))
            {
                // The message says the request timed out, and -1 is the error number callers see.
                return new ResultInfo(-1, "请求超时");
            }

            // 处理泛型返回类型
            if (targetType.IsGenericType &&
                targetType.GetGenericTypeDefinition() == typeof(ResultInfo<>))
            {
                // Requires ResultInfo<T> to have a constructor taking the error number and
                // message. Activator throws otherwise.
                return Activator.CreateInstance(targetType, -1, "请求超时");
            }

            // 处理值类型
            if (targetType.IsValueType && targetType != typeof(void))
            {
                // Value types get their default, for example 0 for int and false for bool. Any
                // other type falls through to a protobuf-net decode of zero bytes, which builds an
                // instance with default members instead of null.
                return Activator.CreateInstance(targetType);
            }

            // 引用类型返回空实例
            return Serializer.NonGeneric.Deserialize(targetType, new MemoryStream(new byte[0]));
        }

        #endregion
    }
    #endregion

}
