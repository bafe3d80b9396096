/*
 * Makes numeric captcha codes and draws them into a noisy WPF image. CreateValidateCode picks the
 * digits. CreateValidateGraphic renders them at the screen's DPI scale, encodes a JPEG and passes
 * the bytes to GetImageFromBytes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;

namespace Flight.Sdk
{
    public static class ValidateCodeHelper
    {
        public static string CreateValidateCode(int length)
        {
            string validateNumberStr = "";

            //生成随机数字
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < length; i++)
                {
                    // Rejection sampling redraws bytes 250 to 255, so the kept range 0 to 249
                    // holds 25 values for each last digit and every digit is equally likely; byte
                    // 137 gives 7. A length of zero or less returns an empty string.
                    do
                    {
                        rng.GetBytes(buffer);
                    }
                    while (buffer[0] >= 250);
                    validateNumberStr += (buffer[0] % 10).ToString();
                }
            }
            return validateNumberStr;
        }

        public static BitmapImage CreateValidateGraphic(int length, out string captchaCode)
        {
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            // Scales from 96 DPI to the screen DPI. At 144 DPI the ratio is 1.5, so a 4-digit code
            // gives a 72 by 33 pixel image (4×12=48 wide and 22 tall, each times 1.5).
            float ratio = g.DpiX / 96f;

            captchaCode = CreateValidateCode(length);

            Bitmap image = new Bitmap((int)(Math.Ceiling(captchaCode.Length * 12.0f) * ratio), (int)(22 * ratio));
            Graphics graphics = Graphics.FromImage(image);

            try
            {
                Random random = new System.Random();
                graphics.Clear(Color.White);
                // Background noise of 25 silver lines between random points, drawn before the text
                // so the digits stay on top of them.
                for (int i = 0; i < 25; i++)
                {
                    int x1 = random.Next(image.Width);
                    int x2 = random.Next(image.Width);
                    int y1 = random.Next(image.Height);
                    int y2 = random.Next(image.Height);
                    graphics.DrawLine(new Pen(Color.Silver), x1, y1, x2, y2);
                }
                Font font = new Font("Arial", 12, (FontStyle.Bold | FontStyle.Italic));
                graphics.DrawString(captchaCode, font, new SolidBrush(Color.Black), 0, 1);
                // 100 pixels get random colors after the text is drawn, so some of them may land
                // on the digits.
                for (int i = 0; i < 100; i++)
                {
                    int x = random.Next(image.Width);
                    int y = random.Next(image.Height);
                    image.SetPixel(x, y, Color.FromArgb((random.Next())));
                }
                graphics.DrawRectangle(new Pen(Color.Silver), 0, 0, image.Width - 1, image.Height - 1);
                using (MemoryStream ms = new MemoryStream())
                {
                    image.Save(ms, ImageFormat.Jpeg);
                    // The BitmapImage is built before the finally block disposes the bitmap and
                    // both Graphics objects.
                    return ValidateCodeHelper.GetImageFromBytes(ms.ToArray());
                }
            }
            finally
            {
                g.Dispose();
                graphics.Dispose();
                image.Dispose();
            }
        }

        public static BitmapImage GetImageFromBytes(byte[] imgBytes)
        {
            using (MemoryStream ms = new MemoryStream(imgBytes))
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit read all the bytes at once, so the image stays usable after
                // the using block disposes the stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                return image;
            }
        }
    }
}
