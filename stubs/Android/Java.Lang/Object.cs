// Stand-in for Mono.Android's Java.Lang.Object: the base of every Java-bound type, with the boxing of .NET values.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        static long nextHandle = 0x1000;

        public Object()
        {
            Handle = new IntPtr(System.Threading.Interlocked.Increment(ref nextHandle));
        }

        /// <summary>
        /// The ownership argument is ignored here; in Xamarin it decides whether the passed JNI
        /// reference is released once the object holds its own.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle == IntPtr.Zero ? new IntPtr(System.Threading.Interlocked.Increment(ref nextHandle)) : handle;
        }

        public IntPtr Handle { get; private set; }

        public bool IsDisposed { get; private set; }

        public Class Class => Class.FromType(GetType());

        public void Dispose()
        {
            if (IsDisposed)
                return;
            // Handle keeps its value after disposal here, while Xamarin's Dispose releases the
            // Java peer and sets Handle to IntPtr.Zero.
            IsDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(double value) => new Double(value);
        public static implicit operator Object(float value) => new Float(value);

        public static explicit operator string(Object value) => value?.ToString();

        /// <summary>The .NET value a boxed Java value holds (string, int, long, ...), or the object itself.</summary>
        public static object Unwrap(Object value)
        {
            switch (value)
            {
                case null: return null;
                case String s: return s.ToString();
                case Integer i: return i.IntValue();
                case Long l: return l.LongValue();
                case Boolean b: return b.BooleanValue();
                case Double d: return d.DoubleValue();
                case Float f: return f.FloatValue();
                case JavaObjectWrapper w: return w.Value;
                default: return value;
            }
        }

        /// <summary>Wraps any .NET value as a Java object (what the binding does when a managed value crosses over).</summary>
        public static Object Wrap(object value)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return o;
                case string s: return new String(s);
                case int i: return new Integer(i);
                case long l: return new Long(l);
                case bool b: return new Boolean(b);
                case double d: return new Double(d);
                case float f: return new Float(f);
                default: return new JavaObjectWrapper(value);
            }
        }
    }

    /// <summary>A managed value carried where Java wants an object.</summary>
    public partial class JavaObjectWrapper : Object
    {
        public JavaObjectWrapper(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Value?.ToString();
        public override bool Equals(object obj) => obj is JavaObjectWrapper w && Equals(w.Value, Value);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }
}
