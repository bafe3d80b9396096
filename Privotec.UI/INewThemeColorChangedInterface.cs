namespace Privotec.UI
{
    /// <summary>
    /// A view that recolours itself when the theme's colours change.
    /// </summary>
    public interface INewThemeColorChangedInterface
    {
        void HandleThemeColorChanged();
    }
}
