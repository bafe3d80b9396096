/*
 * Holds totals of transaction volume and transaction times, plus each measure split into MoreSide
 * and LessSide parts, all as double.
 */
namespace Privotec.Interface
{
    public class PriceVolumeDetail
    {
        public double TransactionVolume { get; set; }
        public double TransactionTimes { get; set; }

        public double MoreSideTransactionVolumeCount { get; set; }

        public double LessSideTransactionVolumeCount { get; set; }

        public double MoreSideTransationTimes { get; set; }

        public double LessSideTransactionTimes { get; set; }
    }
}
