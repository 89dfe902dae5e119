// Stand-in for Mono.Android's Java.Lang basics: boxed values, strings, char sequences and runnables.
using System;

namespace Java.Lang
{
    public partial interface ICharSequence : System.Collections.Generic.IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public sealed partial class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value) { this.value = value ?? ""; }

        public int Length() => value.Length;
        /// <summary>
        /// An index out of range throws .NET's IndexOutOfRangeException here, and
        /// ArgumentOutOfRangeException from Substring in SubSequenceFormatted, not Java's
        /// StringIndexOutOfBoundsException.
        /// </summary>
        public char CharAt(int index) => value[index];
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(value.Substring(start, end - start));
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public System.Collections.Generic.IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();

        public static implicit operator String(string value) => value == null ? null : new String(value);
    }

    public sealed partial class Integer : Object
    {
        readonly int value;
        public Integer(int value) { this.value = value; }
        public int IntValue() => value;
        public override string ToString() => value.ToString();
        public override bool Equals(object obj) => obj is Integer i && i.value == value;
        public override int GetHashCode() => value;
    }

    public sealed partial class Long : Object
    {
        readonly long value;
        public Long(long value) { this.value = value; }
        public long LongValue() => value;
        public override string ToString() => value.ToString();
        public override bool Equals(object obj) => obj is Long l && l.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed partial class Boolean : Object
    {
        readonly bool value;
        public Boolean(bool value) { this.value = value; }
        public bool BooleanValue() => value;
        public override string ToString() => value ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean b && b.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed partial class Double : Object
    {
        readonly double value;
        public Double(double value) { this.value = value; }
        public double DoubleValue() => value;
        /// <summary>
        /// The text differs from Java: 1.0 prints as "1" and 1e10 as "10000000000", where Java
        /// prints "1.0" and "1.0E10". Equals also counts 0.0 and -0.0 as equal, which Java's equals
        /// does not. Float below does the same.
        /// </summary>
        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Double d && d.value.Equals(value);
        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed partial class Float : Object
    {
        readonly float value;
        public Float(float value) { this.value = value; }
        public float FloatValue() => value;
        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Float f && f.value.Equals(value);
        public override int GetHashCode() => value.GetHashCode();
    }

    public partial interface IRunnable
    {
        void Run();
    }

    /// <summary>A runnable made from a delegate.</summary>
    public partial class Runnable : Object, IRunnable
    {
        readonly Action handler;

        public Runnable(Action handler) { this.handler = handler; }

        public virtual void Run() => handler?.Invoke();
    }

    public static partial class JavaSystem
    {
        public static long CurrentTimeMillis() => Android.Device.CurrentTimeMillis;
    }
}
