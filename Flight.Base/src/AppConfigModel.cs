/*
 * Settings holder: a config section carrying a share-plan time string and the lianxu flag.
 */
namespace Flight.Base
{
    public class AppConfigSection
    {
        public string SharePlanTime
        {
            get; set;
        }

        public bool lianxu
        {
            get; set;
        }
    }

    public class AppConfigConfig
    {
        public AppConfigSection config
        {
            get; set;
        }
    }
}
