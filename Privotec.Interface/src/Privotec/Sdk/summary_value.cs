/*
 * Holds one summary entry: a text value, foreground resource key, optional custom colour, display
 * name, title flag, mark and date.
 */
using System;

namespace Privotec.Sdk
{
    public class summary_value
    {
        public string foreground_resource_key;
        public string string_value;
        public string diy_color_str;
        public string displayname;
        public bool show_in_title;
        public SeriesMark show_mark;
        public DateTime? date_time;
        public summary_value(string m_string_value, string m_forground, SeriesMark mark = SeriesMark.None, string color = "",
            string m_displayname = "",
            bool is_show = false)
        {
            foreground_resource_key = m_forground;
            string_value = m_string_value;
            diy_color_str = color;
            displayname = m_displayname;
            show_in_title = is_show;
            show_mark = mark;
        }

        /// <summary>
        /// The constructor never sets date_time, so it stays null until set_date is called.
        /// </summary>
        public void set_date(DateTime? date)
        {
            date_time = date;
        }
    }
}
