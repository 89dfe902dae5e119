// Stand-in for Mono.Android's Java.IO byte and character streams (InputStream, OutputStream, FileInputStream,
// FileOutputStream, BufferedInputStream, Reader, InputStreamReader, BufferedReader) over .NET streams.
using System;
using System.IO;
using System.Text;

namespace Java.IO
{
    /// <summary>Reads a .NET stream the Java way (what Xamarin hands over where Java takes an InputStream).</summary>
    public abstract partial class InputStream : Java.Lang.Object
    {
        readonly Stream stream;

        private protected InputStream(Stream stream) { this.stream = stream; }

        /// <summary>
        /// A null array fails here with .NET's NullReferenceException on b.Length, where Java
        /// throws NullPointerException.
        /// </summary>
        public int Read(byte[] b) => Read(b, 0, b.Length);

        /// <summary>Reads up to len bytes; the count read, -1 at the end (0 only when len is 0); a closed stream is an
        /// IOException.</summary>
        public virtual int Read(byte[] b, int off, int len)
        {
            if (b == null)
                throw new Java.Lang.NullPointerException("b");
            if (off < 0 || len < 0 || len > b.Length - off)
                throw new Java.Lang.IndexOutOfBoundsException();
            if (!stream.CanRead)
                throw new IOException("Stream Closed");
            if (len == 0)
                return 0;
            int n;
            try { n = stream.Read(b, off, len); }
            catch (System.IO.IOException e) { throw new IOException(e.Message); }
            return n == 0 ? -1 : n;
        }

        public virtual void Close() => stream.Dispose();
    }

    /// <summary>Reads its stream through a buffer.</summary>
    public partial class BufferedInputStream : InputStream
    {
        public BufferedInputStream(Stream @in) : base(new BufferedStream(@in ?? throw new Java.Lang.NullPointerException("in"))) { }
    }

    /// <summary>Reads a file of the device's storage.</summary>
    public partial class FileInputStream : InputStream
    {
        public FileInputStream(File file) : base(OpenFile(file?.AbsolutePath ?? throw new Java.Lang.NullPointerException("name"), FileMode.Open, FileAccess.Read)) { }

        /// <summary>Opens a file as Java does: a missing file, a folder or a refused one is a FileNotFoundException.</summary>
        internal static FileStream OpenFile(string path, FileMode mode, FileAccess access)
        {
            try
            {
                if (Directory.Exists(path))
                    throw new FileNotFoundException(path + " (Is a directory)");
                return new FileStream(path, mode, access, FileShare.ReadWrite);
            }
            catch (System.IO.FileNotFoundException) { throw new FileNotFoundException(path + " (No such file or directory)"); }
            catch (DirectoryNotFoundException) { throw new FileNotFoundException(path + " (No such file or directory)"); }
            catch (UnauthorizedAccessException) { throw new FileNotFoundException(path + " (Permission denied)"); }
        }
    }

    public abstract partial class OutputStream : Java.Lang.Object
    {
        /// <summary>
        /// As in Read(byte[]), a null array gives NullReferenceException here, not Java's
        /// NullPointerException.
        /// </summary>
        public void Write(byte[] b) => Write(b, 0, b.Length);

        public abstract void Write(byte[] b, int off, int len);

        public virtual void Flush() { }

        public virtual void Close() { }
    }

    public partial class FileOutputStream : OutputStream
    {
        readonly FileStream stream;

        public FileOutputStream(File file)
        {
            stream = FileInputStream.OpenFile(file?.AbsolutePath ?? throw new Java.Lang.NullPointerException("name"), FileMode.Create, FileAccess.Write);
        }

        FileStream Stream
        {
            get
            {
                if (!stream.CanWrite)
                    throw new IOException("Stream Closed");
                return stream;
            }
        }

        public override void Write(byte[] b, int off, int len)
        {
            if (b == null)
                throw new Java.Lang.NullPointerException("b");
            if (off < 0 || len < 0 || len > b.Length - off)
                throw new Java.Lang.IndexOutOfBoundsException();
            try { Stream.Write(b, off, len); }
            catch (System.IO.IOException e) { throw new IOException(e.Message); }
        }

        public override void Flush()
        {
            try { Stream.Flush(); }
            catch (System.IO.IOException e) { throw new IOException(e.Message); }
        }

        public override void Close() => stream.Dispose();
    }

    public abstract partial class Reader : Java.Lang.Object
    {
        /// <summary>Reads up to len chars; the count read, -1 at the end.</summary>
        public abstract int Read(char[] cbuf, int off, int len);

        public abstract void Close();
    }

    /// <summary>Decodes a byte stream to UTF-8 characters.</summary>
    public partial class InputStreamReader : Reader
    {
        StreamReader reader;

        public InputStreamReader(Stream @in)
        {
            if (@in == null)
                throw new Java.Lang.NullPointerException("in");
            // StreamReader drops a leading UTF-8 byte order mark that matches its encoding, even
            // with detection off, while Java's InputStreamReader passes it on as the character
            // U+FEFF.
            reader = new StreamReader(@in, Encoding.UTF8, false);
        }

        public override int Read(char[] cbuf, int off, int len)
        {
            if (reader == null)
                throw new IOException("Stream closed");
            // No null or range check comes first, so bad arguments reach StreamReader.Read, which
            // throws ArgumentNullException, ArgumentOutOfRangeException or ArgumentException
            // instead of Java's NullPointerException or IndexOutOfBoundsException.
            if (len == 0)
                return 0;
            int n;
            try { n = reader.Read(cbuf, off, len); }
            catch (System.IO.IOException e) { throw new IOException(e.Message); }
            return n == 0 ? -1 : n;
        }

        public override void Close()
        {
            reader?.Dispose();
            reader = null;
        }
    }

    public partial class BufferedReader : Reader
    {
        Reader @in;
        readonly char[] buffer = new char[8192];
        int position, count;
        bool skipLineFeed;

        public BufferedReader(Reader @in)
        {
            this.@in = @in ?? throw new Java.Lang.NullPointerException("in");
        }

        /// <summary>Fills the buffer when it is used up; false at the end.</summary>
        bool Fill()
        {
            if (@in == null)
                throw new IOException("Stream closed");
            if (position < count)
                return true;
            int n = @in.Read(buffer, 0, buffer.Length);
            position = 0;
            count = n < 0 ? 0 : n;
            return count > 0;
        }

        public override int Read(char[] cbuf, int off, int len)
        {
            // Java checks for a closed reader and for a bad range before it returns 0 for len 0.
            // Here len 0 gives 0 even after Close, and a bad range fails in Array.Copy with a .NET
            // argument exception.
            if (len == 0)
                return 0;
            if (skipLineFeed && Fill() && buffer[position] == '\n')
                position++;
            skipLineFeed = false;
            if (!Fill())
                return -1;
            int n = Math.Min(len, count - position);
            Array.Copy(buffer, position, cbuf, off, n);
            position += n;
            return n;
        }

        /// <summary>The next line without its end ('\n', '\r' or "\r\n"); null at the end of the stream.</summary>
        public virtual string ReadLine()
        {
            StringBuilder line = null;
            while (true)
            {
                if (!Fill())
                    return line?.ToString();
                if (skipLineFeed)
                {
                    skipLineFeed = false;
                    if (buffer[position] == '\n')
                    {
                        position++;
                        continue;
                    }
                }
                line = line ?? new StringBuilder();
                int start = position;
                while (position < count && buffer[position] != '\n' && buffer[position] != '\r')
                    position++;
                line.Append(buffer, start, position - start);
                if (position < count)
                {
                    skipLineFeed = buffer[position] == '\r';
                    position++;
                    return line.ToString();
                }
            }
        }

        public override void Close()
        {
            @in?.Close();
            @in = null;
        }
    }
}
