/*
 * Provides static conversions between strings, numbers, dates, Base64 and WPF bitmaps. The numeric
 * parsers return 0 instead of throwing on bad input. The decimal parsers first rewrite
 * current-culture separators into invariant form. The bitmap helpers encode to PNG, and decoding
 * produces frozen images that can be used from any thread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;

namespace Simulator.ServiceClasses
{
    public class ValueConverter
    {
        public static string BitmapToBase64(BitmapImage image)
        {
            // A null image becomes an empty string, which Base64ToBitmap turns back into null.
            if (image == null)
                return "";

            // Codifica la imagen como PNG
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            byte[] imageData;
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                imageData = ms.ToArray();
            }
            return Convert.ToBase64String(imageData);
        }

        public static double StringToDouble(string value)
        {
            //Delete all possible kind of separators
            double result = 0.0;
            var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var groupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            // Value must not be null. With "." as group separator and "," as decimal separator,
            // "1.234,5" becomes "1234,5", then "1234.5", which parses as 1234.5. If parsing fails,
            // TryParse leaves 0.
            value = value.Replace(groupSeparator, "");
            //Reemplazar cualquier separador decimal por el punto
            value = value.Replace(decimalSeparator, ".");
            double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);

            return result;
        }

        public static long StringToLong(string value)
        {
            long result = 0;
            // Parses with the current culture and plain integer syntax only, so "1,000" or ""
            // yields 0.
            long.TryParse(value, out result);
            return result;
        }

        public static float StringToFloat(string value)
        {
            //Delete all possible kind of separators
            float result = 0.0f;
            var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var groupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            // Same separator rewriting as StringToDouble; value must not be null, and a failed
            // parse leaves 0.
            value = value.Replace(groupSeparator, "");
            //Reemplazar cualquier separador decimal por el punto
            value = value.Replace(decimalSeparator, ".");
            float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);

            return result;
        }

        public static int StringToInt(string value)
        {
            int result = 0;
            // Like StringToLong, bad or empty input yields 0 rather than an exception.
            int.TryParse(value, out result);
            return result;
        }

        public static long DateTimeToNumber(DateTime date)
        {
            // Packs the date into the digits yyyyMMddHHmmss, so numeric order matches time order
            // to the second. Only the year term is long; the largest int term, month 12 ×
            // 100000000 = 1200000000, still fits in an int.
            return date.Year*10000000000L + 
                date.Month*100000000 + 
                date.Day*1000000 + 
                date.Hour*10000 +
                date.Minute*100 +
                date.Second;
        }


        public static string BytesToUtf8(byte[] data)
        {
            return System.Text.Encoding.UTF8.GetString(data);
        }

        public static string Md5Hex(string text)
        {
            using (var md5 = MD5.Create())
            {
                // Bytes come from Encoding.Default, not UTF-8, so non-ASCII text is hashed as that
                // encoding represents it.
                byte[] hash = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(text));
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                    builder.Append(hash[i].ToString("x2"));

                return builder.ToString();
            }
        }

        public static string Utf8ToBase64(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(bytes);
        }

        public static string Base64ToUtf8(string value)
        {
            // Convert.FromBase64String throws a FormatException on input that is not valid Base64.
            var bytes = Convert.FromBase64String(value);
            return Encoding.UTF8.GetString(bytes);
        }

        public static BitmapImage Base64ToBitmap(string base64)
        {
            //La cadena que viene puede estar vacía o ser nulo
			if (string.IsNullOrEmpty(base64)) return null;
			
            var imageData = Convert.FromBase64String(base64);

            BitmapImage bitmap = new BitmapImage();
            using (var stream  =  new MemoryStream(imageData))
            {
                bitmap.BeginInit();
                // OnLoad reads the whole image during EndInit, which is needed because the stream
                // is disposed right after.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }
			//Se bloquea el mapa de bits, así puede utilizarse en cualquier hilo
			if (bitmap.CanFreeze) bitmap.Freeze();

            return bitmap;
        }

        public static byte[] StringToUtf8Bytes(string text)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(text);
        }

        /// <summary>
        /// Uses the same PNG encoding as BitmapToBase64, but has no null check and returns the raw
        /// bytes.
        /// </summary>
        public static byte[] BitmapToPngBytes(BitmapImage image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(ms);
                return ms.ToArray();
            }
        }
    }
}
