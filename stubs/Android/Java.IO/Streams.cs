// Stand-in for Mono.Android's Java.IO byte and character streams (InputStream, OutputStream, FileInputStream,
// FileOutputStream, BufferedInputStream, Reader, InputStreamReader, BufferedReader) over .NET streams.
using System;
using System.IO;
using System.Text;

namespace Java.IO
{
    public abstract partial class InputStream : Java.Lang.Object
    {
        /// <summary>The next byte (0-255), -1 at the end.</summary>
        public abstract int Read();

        public virtual int Read(byte[] b) => Read(b, 0, b.Length);

        /// <summary>Reads up to len bytes; the count read, -1 at the end (0 only when len is 0).</summary>
        public virtual int Read(byte[] b, int off, int len)
        {
            if (b == null)
                throw new Java.Lang.NullPointerException("b");
            if (off < 0 || len < 0 || len > b.Length - off)
                throw new Java.Lang.IndexOutOfBoundsException();
            if (len == 0)
                return 0;
            int c = Read();
            if (c == -1)
                return -1;
            b[off] = (byte)c;
            int i = 1;
            for (; i < len; i++)
            {
                c = Read();
                if (c == -1)
                    break;
                b[off + i] = (byte)c;
            }
            return i;
        }

        public virtual void Close() { }

        /// <summary>Reads a byte of a .NET stream the Java way; a closed stream is an IOException.</summary>
        internal static int ReadByteFrom(Stream stream)
        {
            if (!stream.CanRead)
                throw new IOException("Stream Closed");
            try { return stream.ReadByte(); }
            catch (System.IO.IOException e) { throw new IOException(e.Message); }
        }

        /// <summary>Reads bytes of a .NET stream the Java way: -1 at the end.</summary>
        internal static int ReadFrom(Stream stream, byte[] b, int off, int len)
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
    }

    /// <summary>Reads a .NET stream (what Xamarin hands over where Java takes an InputStream).</summary>
    public partial class FilterInputStream : InputStream
    {
        readonly Stream stream;

        protected FilterInputStream(Stream @in)
        {
            stream = @in ?? throw new Java.Lang.NullPointerException("in");
        }

        public override int Read() => ReadByteFrom(stream);

        public override int Read(byte[] b, int off, int len) => ReadFrom(stream, b, off, len);

        public override void Close() => stream.Dispose();
    }

    /// <summary>Reads its stream through a buffer.</summary>
    public partial class BufferedInputStream : FilterInputStream
    {
        public BufferedInputStream(Stream @in) : base(new BufferedStream(@in ?? throw new Java.Lang.NullPointerException("in"))) { }
    }

    /// <summary>Reads a file of the device's storage.</summary>
    public partial class FileInputStream : InputStream
    {
        readonly FileStream stream;

        public FileInputStream(File file) : this(file?.AbsolutePath) { }

        public FileInputStream(string name)
        {
            if (name == null)
                throw new Java.Lang.NullPointerException("name");
            stream = OpenFile(name, FileMode.Open, FileAccess.Read);
        }

        public override int Read() => ReadByteFrom(stream);

        public override int Read(byte[] b, int off, int len) => ReadFrom(stream, b, off, len);

        public override void Close() => stream.Dispose();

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
        /// <summary>Writes the low 8 bits of b.</summary>
        public abstract void Write(int b);

        public virtual void Write(byte[] b) => Write(b, 0, b.Length);

        public virtual void Write(byte[] b, int off, int len)
        {
            if (b == null)
                throw new Java.Lang.NullPointerException("b");
            if (off < 0 || len < 0 || len > b.Length - off)
                throw new Java.Lang.IndexOutOfBoundsException();
            for (int i = 0; i < len; i++)
                Write(b[off + i]);
        }

        public virtual void Flush() { }

        public virtual void Close() { }
    }

    public partial class FileOutputStream : OutputStream
    {
        FileStream stream;

        public FileOutputStream(File file) : this(file, false) { }

        public FileOutputStream(File file, bool append) : this(file?.AbsolutePath, append) { }

        public FileOutputStream(string name) : this(name, false) { }

        public FileOutputStream(string name, bool append)
        {
            if (name == null)
                throw new Java.Lang.NullPointerException("name");
            stream = FileInputStream.OpenFile(name, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        FileStream Stream
        {
            get
            {
                if (stream == null || !stream.CanWrite)
                    throw new IOException("Stream Closed");
                return stream;
            }
        }

        public override void Write(int b)
        {
            try { Stream.WriteByte((byte)b); }
            catch (System.IO.IOException e) { throw new IOException(e.Message); }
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

        public override void Close() => stream?.Dispose();
    }

    public abstract partial class Reader : Java.Lang.Object
    {
        /// <summary>Reads up to len chars; the count read, -1 at the end.</summary>
        public abstract int Read(char[] cbuf, int off, int len);

        public virtual int Read()
        {
            var one = new char[1];
            return Read(one, 0, 1) == -1 ? -1 : one[0];
        }

        public abstract void Close();
    }

    /// <summary>Decodes a byte stream to characters (UTF-8 unless a charset is named).</summary>
    public partial class InputStreamReader : Reader
    {
        StreamReader reader;

        public InputStreamReader(Stream @in) : this(@in, Encoding.UTF8) { }

        public InputStreamReader(Stream @in, string charsetName) : this(@in, EncodingOf(charsetName)) { }

        InputStreamReader(Stream @in, Encoding encoding)
        {
            if (@in == null)
                throw new Java.Lang.NullPointerException("in");
            reader = new StreamReader(@in, encoding, false);
        }

        static Encoding EncodingOf(string charsetName)
        {
            if (charsetName == null)
                throw new Java.Lang.NullPointerException("charsetName");
            try { return Encoding.GetEncoding(charsetName); }
            catch (ArgumentException) { throw new UnsupportedEncodingException(charsetName); }
        }

        public override int Read(char[] cbuf, int off, int len)
        {
            if (reader == null)
                throw new IOException("Stream closed");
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
