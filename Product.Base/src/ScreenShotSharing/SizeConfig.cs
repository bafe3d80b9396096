namespace Product.Base.ScreenShotSharing
{
    /// <summary>
    /// Sizes and positions of the header drawn above a shared screenshot (security name, market
    /// time, price, change, QR code) and of the watermark, for a capture of the given width:
    /// narrow captures get smaller fonts so the texts stay clear of the QR code at the right.
    /// </summary>
    public class SizeConfig
    {
        private const double NarrowWidth = 600;

        public double InfoAreaHeight { get; } = 100;
        public double NameFontSize { get; }
        public double TimeFontSize { get; } = 12;
        public double PriceFontSize { get; }
        public double RiseFallFontSize { get; }
        /// <summary>The name is drawn at y = 16; the rows below follow it.</summary>
        public double TimePointY { get; }
        public double PricePointY { get; }
        public double RiseFallPointY { get; }
        /// <summary>The QR code is drawn from 10 px above this, 72 px high, inside the header.</summary>
        public double QRCodePointY { get; } = 24;
        public double WaterMarkWidth { get; }
        public double WaterMarkHeight { get; }

        public SizeConfig(double captureWidth)
        {
            bool narrow = captureWidth < NarrowWidth;
            NameFontSize = narrow ? 14 : 18;
            PriceFontSize = narrow ? 20 : 26;
            RiseFallFontSize = narrow ? 12 : 15;
            TimePointY = 16 + NameFontSize + 6;
            PricePointY = TimePointY + TimeFontSize + 6;
            RiseFallPointY = PricePointY + (PriceFontSize - RiseFallFontSize) / 2;
            WaterMarkWidth = narrow ? captureWidth / 2 : 300;
            WaterMarkHeight = WaterMarkWidth / 4;
        }
    }
}
