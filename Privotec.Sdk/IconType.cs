namespace Privotec.Sdk
{
    /// <summary>
    /// How a notice group's icon is given: a theme icon key (Face) or an image file.
    /// </summary>
    public enum IconType
    {
        Face,
        File
    }
}
