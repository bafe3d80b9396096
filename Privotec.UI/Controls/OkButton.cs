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

        /// <summary>
        /// The content is the string resource <paramref name="contentKey"/>.
        /// </summary>
        public OkButton(string contentKey) : this(true)
        {
            SetResourceReference(ContentProperty, contentKey);
        }
    }
}
