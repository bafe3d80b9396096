/*
 * Fixed names used to tell info categories apart.
 */
namespace Privotec.Interface
{
    public static class InfosNames
    {
        /// <summary>
        /// The value begins with a space, and any comparison must match that exactly.
        /// </summary>
        public static readonly string UnlistedInfos = " UnlistedInfos";

        public static readonly string DiyChartGroup = "DiyChartGroup";

        public static readonly string SecondaryStock = "SecondaryStock";

        public static readonly string UnlistedStock = "UnlistedStock";
    }
}
