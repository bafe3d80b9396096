/*
 * Describes one operation link with an id, display name, URL, type string and integer availability
 * flag.
 */
using System;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    public class OperationUrl
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Url { get; set; }
        public string Type { get; set; }
        public int IsAvailable { get; set; }
    }
}
