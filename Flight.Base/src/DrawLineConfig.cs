/*
 * Settings for the line-drawing toolbar, with one config section whose properties hold flags and
 * positions as text. IniSectionNameAttribute attaches a lower-case name to most members; the
 * others carry only their property names. Flags such as LianXu, CiXi and CrossPeriodDrawline
 * default to the text "false" and Visible defaults to "visible", so code that reads them compares
 * strings, not bools.
 */
namespace Flight.Base
{
    public class DrawLineConfig
    {

        /// <summary>
        /// Created up front so Config is not null before any file has been read.
        /// </summary>
        [IniSectionName("config")]
        public DrawLineConfigContent Config
        {
            get; set;
        } = new DrawLineConfigContent();


    }

    public class DrawLineConfigContent
    {
        public string ToolBarBtn2
        {
            get; set;
        }

        [IniSectionName("moredrawline")]
        public string MoreDrawline
        {
            get; set;
        }

        [IniSectionName("hide")]
        public string Hide
        {
            get; set;
        }

        [IniSectionName("delete")]
        public string Delete
        {
            get; set;
        }


        [IniSectionName("drawlinecommunity")]
        public string DrawlineCommunity
        {
            get; set;
        }

        [IniSectionName("planmanager")]
        public string PlanManager
        {
            get; set;
        }

        [IniSectionName("planshare")]
        public string PlanShare
        {
            get; set;
        }

        [IniSectionName("measuretool")]
        public string MeasureTool
        {
            get; set;
        }


        [IniSectionName("lianxu")]
        public string LianXu
        {
            get; set;
        } = "false";


        public string GraffitiStartTipVisible
        {
            get; set;
        }

        public string GraffitiEndTipVisible
        {
            get; set;
        }

        [IniSectionName("cixi")]
        public string CiXi
        {
            get; set;
        } = "false";

        [IniSectionName("crossperioddrawline")]
        public string CrossPeriodDrawline
        {
            get; set;
        } = "false";

        public string MeasureToolRedPointVisible
        {
            get; set;
        }

        /// <summary>
        /// SharePlanTime, SharePlanCount and the other members without an initializer stay null
        /// until they are set.
        /// </summary>
        public string SharePlanTime
        {
            get; set;
        }

        public string SharePlanCount
        {
            get; set;
        }

        [IniSectionName("visible")]
        public string Visible
        {
            get; set;
        } = "visible";


        public string DrawLineHoverToolWindowPosition
        {
            get; set;
        }


    }
}
