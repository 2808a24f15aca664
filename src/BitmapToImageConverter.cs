/*
 * Turns a System.Drawing bitmap into a frozen WPF BitmapImage for data binding. It encodes the
 * bitmap to PNG in memory and decodes that stream. A null value converts to null, and converting
 * back is not supported.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

public sealed class BitmapToImageConverter : IValueConverter
{
    public BitmapToImageConverter()
    {
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }

        Bitmap bitmap = value as System.Drawing.Bitmap;
        MemoryStream memoryStream = new MemoryStream();
        try
        {
            bitmap.Save(memoryStream, ImageFormat.Png);
            // Save leaves the stream at its end, so it is rewound for the decoder to read from the
            // first byte.
            memoryStream.Position = 0L;
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = memoryStream;
            // OnLoad makes EndInit decode the whole image at once, which is why the finally block
            // can dispose the stream. Freeze lets the image be used from other threads.
            bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }
        finally
        {
            memoryStream.Dispose();
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
