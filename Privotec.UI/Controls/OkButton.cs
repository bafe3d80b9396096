namespace Privotec.UI.Controls
{
    /// <summary>
    /// The accepting button of dialogs: the theme's accent colour, the default button unless told
    /// otherwise.
    /// </summary>
    public class OkButton : DialogButton
    {
        public OkButton() : this(true)
        {
        }

        public OkButton(bool isDefault)
        {
            IsDefault = isDefault;
            SetResourceReference(BackgroundProperty, BrushKeys.Blue6);
            SetResourceReference(BorderBrushProperty, BrushKeys.Blue6);
        }
    }
}
