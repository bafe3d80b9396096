/*
 * Maps each ButtonType to a geometry resource key and puts a new icon built from that key into
 * Content. SetContentIcon can also be called directly to swap the icon without changing the type.
 */
using Privotec.UI.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A window system button (close, minimize, maximize, settings) showing its icon.
    /// </summary>
    public class FlightSystemButton : WindowButton
    {
        public const string CloseIconKey = "GeometryGroup.CloseBtn";

        public const string MinimizeIconKey = "GeometryGroup.Minimize";

        public const string MaximizeIconKey = "GeometryGroup.Maximize";

        public const string RestoreIconKey = "GeometryGroup.Restore";

        public const string SettingIconKey = "GeometryGroup.Setting";

        private FlightSystemButtonType buttonType;

        public FlightSystemButton()
        {
            // Goes through the property rather than the field, so a new button already shows the
            // close icon.
            ButtonType = FlightSystemButtonType.Close;
        }

        public FlightSystemButtonType ButtonType
        {
            get => buttonType;
            set
            {
                buttonType = value;
                // A type with no arm of its own, Close included, gets the close icon. No type maps
                // to RestoreIconKey, so the restore icon can only be set through SetContentIcon.
                SetContentIcon(value switch
                {
                    FlightSystemButtonType.Minimize => MinimizeIconKey,
                    FlightSystemButtonType.Maximize => MaximizeIconKey,
                    FlightSystemButtonType.Setting => SettingIconKey,
                    _ => CloseIconKey,
                });
            }
        }

        /// <summary>
        /// Shows the icon of the geometry key.
        /// </summary>
        public void SetContentIcon(string geometryKey)
        {
            Content = new PrivotecIcon(geometryKey);
        }
    }
}
