/*
 * Turns an image Guid into a picture loaded through IImageFacade, with the image kind taken from
 * the converter parameter. Values that are not Guids pass through unchanged, and a null from
 * either path becomes a BitmapImage of CommonConfiguration.DefaultImagePath, read as a relative
 * URI.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Dorleria.NetExam.Common;
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.Facades.Image;
using System.Windows.Media.Imaging;
using Dorleria.Toolkit.WPF.Converters;
using System.Windows;
namespace Dorleria.IA_Testing.Converters
{
    public class ImageFromIdConverter : IValueConverter
    {
        private readonly IImageFacade m_imageFacade;

        public ImageFromIdConverter()
        {
            // Resolved once per converter instance, so every Convert call reuses it.
            this.m_imageFacade = ObjectFactory.Resolve<IImageFacade>();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Guid guid) value = guid;
            else
            {
                return value ?? new BitmapImage(new Uri(CommonConfiguration.DefaultImagePath, UriKind.Relative));
            }
            EImageType type = EImageType.Common;
            // The parameter must name an EImageType member; if it is absent or does not parse, the
            // kind stays Common.
            if (!string.IsNullOrEmpty(parameter as string) && Enum.TryParse<EImageType>(parameter as string, out EImageType result))
            {
                type = result;
            }
            // .Result blocks the calling thread until the asynchronous load finishes.
            value = this.m_imageFacade.GetImageAsync(guid, type).Result;
            return value ?? new BitmapImage(new Uri(CommonConfiguration.DefaultImagePath, UriKind.Relative));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
