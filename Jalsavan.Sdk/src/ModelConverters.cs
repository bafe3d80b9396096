/*
 * Converts objects to and from protobuf-net byte arrays for the IPC code, logging failures and
 * returning an empty array or default(T) instead of throwing. Before serializing, a
 * ResultInfo<object> is replaced by a plain ResultInfo, so the receiver always decodes the base
 * type. Deserialization accepts either a whole array or an ArraySegment window.
 */
using Flight.Base;
using Privotec.Util;
using ProtoBuf;

namespace Jalsavan.Sdk {
    public static class ModelConverters {
        public static byte[] SerializeToBytes(object model) {
            try {
                if (model is ResultInfo<object> re)
                {
                    // 特殊处理 ResultInfo<object> 类型
                    // 因为ResultInfo<DiagnosisInfo>要求返回的Data类型必须是DiagnosisInfo
                    // 但IPC会丢失T参数信息，导致返回类型转换异常
                    // 所以此处统一使用基类类型进行序列化和反序列化
                    // 如果参数类型为 ResultInfo<object>，序列化时将其转换为非泛型的 ResultInfo
                    // 从而避免因 T 参数信息丢失而导致的反序列化问题。
                    // 这样能确保在 IPC 通信中，返回的 ResultInfo 对象始终为基类 ResultInfo，
                    // 反序列化时不会因类型不匹配而抛出异常。
                    model = new ResultInfo(re.ErrorNo, re.ErrorMsg);
                }
                // The stream is disposed after ToArray has copied its contents.
                using(MemoryStream stream = new MemoryStream()) {
                    Serializer.Serialize(stream, model);
                    return stream.ToArray();
                }
            } catch(Exception ex) {

                LogHelper.Quote.LogError(ex.ToString());
                // Zero bytes is also what protobuf-net writes for a message whose fields all hold
                // defaults, so the caller cannot tell that case from a failure by length alone.
                return  new byte[0];
            }
        }

        public static T ConvertBytesToModel<T>(byte[] bytes) {
            try {
                using(MemoryStream stream = new MemoryStream(bytes)) {
                    return Serializer.Deserialize<T>(stream);
                }
            }
            catch(Exception ex) {
                LogHelper.Quote.LogError(ex.ToString());
                // default(T) is null for reference types and the zero value for value types.
                return default(T);
            }
        }

        /// <summary>
        /// Reads only the Offset to Offset+Count window of the underlying array, without copying
        /// it. A default segment, whose Array is null, becomes an empty read-only stream.
        /// </summary>
        public static T ConvertBytesToModel<T>(ArraySegment<byte> bytes) {
            try {
                using(MemoryStream stream = new MemoryStream(
                    bytes.Array ?? Array.Empty<byte>(),
                    bytes.Offset,
                    bytes.Count,
                    writable: false)) {
                    return Serializer.Deserialize<T>(stream);
                }
            } catch(Exception ex) {
                LogHelper.Quote.LogError(ex.ToString());
                return default(T);
            }
        }
    }
}
