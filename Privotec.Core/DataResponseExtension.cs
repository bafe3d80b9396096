using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>Helpers over the reply sets that a request split over several replies returns.</summary>
    public static class DataResponseExtension
    {
        /// <summary>Drops the content of every reply once it has been read.</summary>
        public static void Reset(this IEnumerable<DataResponseV2> responses)
        {
            foreach (DataResponseV2 response in responses ?? Enumerable.Empty<DataResponseV2>())
                response?.Reset();
        }

        /// <summary>True when any reply of the set timed out.</summary>
        public static bool IsTimeOutResponse(this IEnumerable<DataResponseV2> responses)
        {
            return responses != null && responses.Any(r => r != null && r.IsTimeOutResponse);
        }
    }
}
