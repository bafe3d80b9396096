/*
 * Recognises spread symbols by their prefix and finds one contract among the legs of such a
 * symbol; the methods keep no state.
 */
using System;
using System.Linq;


namespace Flight.TradeCore
{
    public static class ArbitrageHelper
    {
        public static bool IsCombineSymbol(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
                return false;

            if (symbol.StartsWith("SP ") || symbol.StartsWith("SPC ") || symbol.StartsWith("SPD ") || symbol.StartsWith("IPS "))
                return true;
            return false;
        }

        public static int GetLegID(string combInstrumentID, string instrumentID)
        {
            var legID = -1;

            try
            {
                if (!string.IsNullOrEmpty(combInstrumentID))
                {
                    // For "SP a2501&a2505" and a2505 the result is 1. A leg that is not listed
                    // gives -1. A symbol without a space throws, is logged, and also returns -1.
                    legID = combInstrumentID.Split(' ')[1].Split('&').ToList().IndexOf(instrumentID);
                }
            }
            catch (Exception ex)
            {
                Privotec.Util.LogHelper.Trade.LogError(ex.ToString() + " combInstrumentID:" + combInstrumentID + " instrumentID:" + instrumentID);
            }
            return legID;
        }
    }

}
