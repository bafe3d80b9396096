/*
 * Holds one certificate record as a struct, so assignment copies it: certificate, user and device
 * identifiers, a validity window and a current flag.
 */
using System;

namespace Flight.TradeCore
{
    public struct SMCertInfo
    {
        public string CertID;

        public string UserID;

        public string DeviceID;

        /// <summary>
        /// Backing field for CertStartTime; the property adds no checks.
        /// </summary>
        private DateTime bt;

        /// <summary>
        /// 证书生效的时间
        /// </summary>
        public DateTime CertStartTime 
        {
            get { return this.bt;}
            set { this.bt = value; }
        }

        public DateTime CertExpireTime;

        public bool IsCurrent;
    }
}
