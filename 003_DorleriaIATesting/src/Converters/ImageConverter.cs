/*
 * Binds stored picture bytes to an image: anything that is not a byte array counts as no bytes,
 * and the rest is decoded at once into a frozen bitmap.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Media.Imaging;
using Dorleria.Toolkit.WPF.Converters;

namespace Dorleria.IA_Testing.Converters
{
    /// <summary>
    /// Shows the bytes of a stored picture; no bytes give no picture.
    /// </summary>
    public class ImageConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBytesToImage(value as byte[]);
        }

        public static BitmapImage ConvertBytesToImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            var image = new BitmapImage();
            using (var stream = new MemoryStream(bytes))
            {
                image.BeginInit();
                // OnLoad makes EndInit read the whole stream, so disposing the stream afterwards
                // keeps the picture; freezing it then lets other threads use it.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }

            image.Freeze();
            return image;
        }
    }
}
