namespace Privotec.Sdk
{
    /// <summary>
    /// One tab of a window's custom (DIY) page: its name, and whether it is the template picker.
    /// </summary>
    public class DiyLayoutModel
    {
        public string Name { get; set; }

        public bool IsTemplate { get; set; }
    }
}
