/*
 * Plain holder that pairs a period's display name with its numeric id, as returned in lists of
 * selected periods.
 */
namespace GalvoLin.Abstraction.Model
{
    public class PeriodInformation
    {
        /// <summary>
        /// 周期名字
        /// </summary>
        private string _periodName = string.Empty;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string PeriodName
        {
            get
            {
                return this._periodName;
            }
            set
            {
                this._periodName = value;
            }
        }

        /// <summary>
        /// 周期id
        /// </summary>
        private int _periodID;
        /// <summary>
        /// Stays 0 until it is assigned.
        /// </summary>
        public int PeriodID
        {
            get
            {
                return this._periodID;
            }
            set
            {
                this._periodID = value;
            }
        }

        public PeriodInformation()
        { }
    }
}
