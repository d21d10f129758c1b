using System.IO;
using System.Windows.Media.Imaging;

namespace Simulator.ServiceClasses
{
    /*byte
     * 
     * This class: 09 march 2023
     * This class provides basic system interfacing methods
     * 
     */
    public class BinaryFileHelper
    {
        /*OPEN
         * SHARED
         * Creates a non blocking file stream
         * Actually, this destroys the existing file and create a new one (validate(
         * filePath - File path
         */
        public static FileStream CreateLockedStream(string filePath)
        {
            // Whatever the caller passes is mapped through AppPaths, so this is not the literal
            // path.
            string path = AppPaths.ExamFilePath(filePath);
            try
            {
                // A failed delete, such as a file held by another process, is ignored; the open
                // below then empties the old content.
                File.Delete(path);
            }
            catch (System.Exception)
            { }
            FileStream stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            // Locks the first 1048576 bytes against other processes; the lock lasts until the
            // stream is closed or unlocked.
            stream.Lock(0, 1048576L);
            return stream;
        }
        /*READ
         * SHARED
         * Reads a complete string (without the size) from a stream
         * stream - byte stream
         */
        public static string ReadString(FileStream stream)
        {
            // Reads from the current position but sizes the buffer to the whole file, so a stream
            // that is not at 0 leaves the tail as zero bytes.
            byte[] value = new byte[stream.Length];
            stream.Read(value, 0, value.Length);
            return ValueConverter.BytesToUtf8(value);
        }
        /*READ
         * SHARED
         * Reads a string from a stream, size constrained
         * stream - byte stream
         * size - Max bytes to read (size constraint)
         */
        public static string ReadString(FileStream stream, int size)
        {
            // Caps the read at the file length, not at what is left after the current position.
            size = (stream.Length > size) ? size : (int)stream.Length;
            byte[] value = new byte[size];
            stream.Read(value, 0, size);
            return ValueConverter.BytesToUtf8(value);
        }
        /*READ WRITE FILE/STREAM
         * SHARED
         * Writes and prepends size of the string to a byte stream 
         * stream - byte stream
         * text - String
         */
        public static void WriteString(FileStream stream, string text)
        {
            byte[] bytes = ValueConverter.StringToUtf8Bytes(text);
            // The length is written as decimal text, for example 1234 bytes becomes the four bytes
            // "1234" with a prefix byte of 4.
            byte[] lengthDigits = ValueConverter.StringToUtf8Bytes(bytes.Length.ToString());
            // The byte cast is safe because an int has at most ten decimal digits.
            byte digitCount = (byte)lengthDigits.Length;
            stream.WriteByte(digitCount);
            stream.Write(lengthDigits, 0, lengthDigits.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
        /* WRITE FILE/STREAM
         * SHARED
         * Writes and prepends size of the image to a byte stream
         * stream - byte stream
         * image - Bitmap image
         */
        public static void WriteImage(FileStream stream, BitmapImage image)
        {

            byte[] bytes = ValueConverter.BitmapToPngBytes(image);
            byte[] lengthDigits = ValueConverter.StringToUtf8Bytes(bytes.Length.ToString());
            byte digitCount = (byte)lengthDigits.Length;
            stream.WriteByte(digitCount);
            stream.Write(lengthDigits, 0, lengthDigits.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
        /* READ BYTE FILE/STREAM
         * SHARED
         * Reads and gets an image from the byte stream
         * stream - byte stream
         */
        public static BitmapImage ReadImage(FileStream stream)
        {
            BitmapImage bitmap = new BitmapImage();
            // At end of stream ReadByte returns -1, and the array allocation below then throws.
            int digitCount = stream.ReadByte();
            byte[] lengthDigits = new byte[digitCount];
            stream.Read(lengthDigits, 0, digitCount);
            int dataLength = 0;
            // A length that fails to parse leaves dataLength at 0, so an empty image buffer follows.
            int.TryParse(ValueConverter.BytesToUtf8(lengthDigits), out dataLength);
            byte[] data = new byte[dataLength];
            stream.Read(data, 0, dataLength);
            // This decode throws on bad image data before the BitmapImage is built, although its
            // result is not used.
            BitmapSource r = (BitmapSource)(new System.Windows.Media.ImageSourceConverter()).ConvertFrom(data);

            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                bitmap.BeginInit();
                // OnLoad decodes everything during EndInit, so the MemoryStream can be disposed
                // right after.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = memoryStream;
                bitmap.EndInit();
            }
            if (bitmap.CanFreeze)
                bitmap.Freeze();
            return bitmap;
        }
        /* READ BYTE FILE/STREAM
         * SHARED
         * Reads and gets a text from the byte stream
         * stream - byte stream
         */
        public static string ReadPrefixedString(FileStream stream)
        {
            int digitCount = stream.ReadByte();
            byte[] lengthDigits = new byte[digitCount];
            stream.Read(lengthDigits, 0, digitCount);
            int dataLength = 0;
            // Mirrors WriteString: one byte giving the digit count, then decimal digits, then that
            // many UTF-8 bytes; bad digits produce an empty string.
            int.TryParse(ValueConverter.BytesToUtf8(lengthDigits), out dataLength);
            byte[] data = new byte[dataLength];
            stream.Read(data, 0, dataLength);
            return ValueConverter.BytesToUtf8(data);
        }
        /* WRITE BYTE FILE/STRAM
         * SHARED
         * Writes a text to the byte stream
         * stream - byte stream
         * text - string
         */
        public static void WriteRawString(FileStream stream, string text)
        {
            // No length prefix is written, so ReadPrefixedString cannot read this text back.
            byte[] bytes = ValueConverter.StringToUtf8Bytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
        /* WRITE BYTE FILE/STRAM
         * SHARED
         * Copies everything from one byte stream to the other
         * stream - byte stream being read from
         * outStream - byte stream being written to
         */
        public static void CopyStream(FileStream stream, FileStream outStream)
        {
            byte[] buffer = new byte[1000];
            int read = 0;
            // Copies from the current positions of both streams until the source runs out.
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                outStream.Write(buffer, 0, read);
            }
        }
        /* READ BINARY FILE (not streamed)
         * SHARED
         * reads and extracts a byte array from a file
         * fullpath - file directory (full path)
         * offset - offset range (inclusive)
         * length - size range (from offset)
         */
        public static byte[] ReadBytesAt(string fullpath, int offset, int length)
        {
            // A missing file, a failed read or a file too short for the range gives null.
            if (!File.Exists(fullpath)) return null;
            byte[] source = new byte[length];
            try
            {
                using (FileStream sr = File.OpenRead(fullpath))
                {
                    sr.Seek(offset, SeekOrigin.Begin);
                    sr.ReadExactly(source, 0, length);
                }
            }
            catch { return null; }
            return source;

        }
        /* WRITE BINARY FILE (not streamed)
         * SHARED
         * writes and save a byte array to a file
         * fullpath - file directory (full path)
         * offset - offset range (inclusive)
         * content - data being persisted
         */
        public static void WriteBytesAt(string fullpath, int offset, byte[] content)
        {
            // Never creates a file; a missing file is ignored, an I/O error reaches the caller.
            if (!File.Exists(fullpath)) return;

            using (FileStream sw = File.Open(fullpath, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                sw.Seek(offset, SeekOrigin.Begin);
                sw.Write(content, 0, content.Length);
            }
        }
        /* WRITE BYTE FILE/STREAM
         * SHARED
         * writes a byte array to a stream
         * stream - byte stream
         * buffer - Byte array being written
         * size - number of bytes written (-1 for the whole array)
         */
        public static void WriteBytes(FileStream stream, byte[] buffer, int size = -1)
        {
            // A size of -1 writes the whole array; a failed write reaches the caller.
            stream.Write(buffer, 0, (size == -1) ? buffer.Length : size);
        }
    }
}
