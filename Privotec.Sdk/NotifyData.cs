using System;

namespace Privotec.Sdk
{
    /// <summary>
    /// One notice of the notification centre: its group, texts, link and time, with the extra
    /// fields the notice protocol carries.
    /// </summary>
    public class NotifyData
    {
        public NotifyData(int gropuType, string title, string message, string url, DateTime time, string type, string validTime, string funcation, string expand, string expand2, bool isRead)
        {
            GropuType = gropuType;
            Title = title;
            Message = message;
            Url = url;
            Time = time;
            TypeName = type;
            ValidTime = validTime;
            Funcation = funcation;
            Expand1 = expand;
            Expand2 = expand2;
            IsRead = isRead;
        }

        /// <summary>A copy of <paramref name="data"/>.</summary>
        public NotifyData(NotifyData data)
            : this(data.GropuType, data.Title, data.Message, data.Url, data.Time, data.TypeName, data.ValidTime, data.Funcation, data.Expand1, data.Expand2, data.IsRead)
        {
            Type = data.Type;
            ImgUrl = data.ImgUrl;
        }

        /// <summary>
        /// Hides the notification centre's window when it loses the focus; its host sets it, and
        /// the centre's dialogs take it off while they are open.
        /// </summary>
        public static EventHandler HiddenEvent;

        /// <summary>
        /// The function a notice runs when clicked: its "function" field, a JSON object with
        /// "fun_name" or the bare name; null for an empty field.
        /// </summary>
        public static FunData GetFunction(string funcation)
        {
            if (string.IsNullOrWhiteSpace(funcation))
                return null;
            try
            {
                var node = System.Text.Json.Nodes.JsonNode.Parse(funcation);
                if (node is System.Text.Json.Nodes.JsonObject)
                    return new FunData { fun_name = node["fun_name"]?.ToString() };
            }
            catch (System.Text.Json.JsonException)
            {
            }
            return new FunData { fun_name = funcation.Trim() };
        }

        public int GropuType { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public string Url { get; set; }

        public DateTime Time { get; set; }

        /// <summary>The notice's kind as the sources pass it ("none" for all of them).</summary>
        public string TypeName { get; set; }

        /// <summary>The notice's own type code (0 when the source gives none).</summary>
        public int Type { get; set; }

        public string ValidTime { get; set; }

        public string Funcation { get; set; }

        public string Expand1 { get; set; }

        public string Expand2 { get; set; }

        public bool IsRead { get; set; }

        public string ImgUrl { get; set; }
    }
}
