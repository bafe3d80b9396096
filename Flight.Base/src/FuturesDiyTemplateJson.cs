/*
 * JSON template list: data holds entries with name, URL and layout ID, each empty by default, and
 * data itself starts null.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    public class FuturesDiyTemplateJson
    {
        public List<FuturesDiyTemplateJsonData> data;
    }

    public class FuturesDiySysTemplateJson : FuturesDiyTemplateJson
    {

    }

    public class FuturesDiyTemplateJsonData
    {
        public string Name = string.Empty;
        public string Url = string.Empty;
        public string LayoutID = string.Empty;
    }
}
