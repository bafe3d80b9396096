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
            Type = type;
            ValidTime = validTime;
            Funcation = funcation;
            Expand = expand;
            Expand2 = expand2;
            IsRead = isRead;
        }

        public int GropuType { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public string Url { get; set; }

        public DateTime Time { get; set; }

        public string Type { get; set; }

        public string ValidTime { get; set; }

        public string Funcation { get; set; }

        public string Expand { get; set; }

        public string Expand2 { get; set; }

        public bool IsRead { get; set; }

        public string ImgUrl { get; set; }
    }
}
