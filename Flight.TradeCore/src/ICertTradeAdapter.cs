/*
 * Certificate operations: enroll, query the list, reset the PIN, revoke by ID, and CertDelay, each
 * returning a ResultInfo.
 */
using System.Collections.Generic;

using Flight.Base;

namespace Flight.TradeCore
{
    public interface ICertTradeAdapter
    {
        ResultInfo CertEnroll();

        ResultInfo<List<SMCertInfo>> CertQuery();

        ResultInfo ResetPin(string pin);

        ResultInfo CertRevoke(string certID);

        ResultInfo CertDelay();
    }
}
