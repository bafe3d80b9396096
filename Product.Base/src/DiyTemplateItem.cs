using System.ComponentModel;

namespace Product.Base
{
    /// <summary>
    /// One entry of the layout page's template list: its layout id, name, kind (-1 the blank page,
    /// 0 a system template, 1 a user template) and cover image path. A new name or cover shows at once.
    /// </summary>
    public class DiyTemplateItem : INotifyPropertyChanged
    {
        private string _name;
        private string _templateUrl;

        public DiyTemplateItem(string templateID, string name, int templateType, string templateUrl)
        {
            TemplateID = templateID;
            _name = name;
            TemplateType = templateType;
            _templateUrl = templateUrl;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A saved-over template takes its new layout's id.</summary>
        public string TemplateID { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public int TemplateType { get; }

        public string TemplateUrl
        {
            get => _templateUrl;
            set
            {
                _templateUrl = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TemplateUrl)));
            }
        }
    }
}
