/*
 * Declares the quote adapter contract: Init and AdapterCfg set it up, Sub and UnSub take symbol
 * lists and report success as a bool, and quotes arrive through OnQuoteReceived keyed by a string.
 */
namespace Flight.Quote
{
    using Flight.Quote.FIX;
    using System;
    using System.Collections.Generic;

    public enum ConnectionStatus
    {
        Disconnected,
        Connected = 2,
        SafeConnected = 30,
        Registered = 42
    }

    public static class HSFieldType
    {
        public const sbyte CHAR = 0x43;
        public const sbyte DOUBLE = 70;
        public const sbyte INT = 0x49;
        public const sbyte RAW = 0x52;
        public const sbyte STRING = 0x53;
    }

    public interface IQuoteAdapter
    {
        bool Init();
        event Action<string, QuoteInfo> OnQuoteReceived;
        bool Sub(List<string> symbols);
        bool UnSub(List<string> symbols);
        /// <summary>
        /// This is a plain method, not IDisposable, so a using block cannot call it.
        /// </summary>
        void Dispose();

        QuoteAdapterCfg AdapterCfg { get; set; }
    }

    public enum ReqFieldType
    {
        String,
        Char,
        Double,
        Int,
        Raw
    }
}
