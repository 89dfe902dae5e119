// Stand-in for Mono.Android's Java.Lang.Object: the casts of a boxed Java value back to a .NET value, as the app
// does with view tags ((int)view.GetTag(key)).
using System;

namespace Java.Lang
{
    public partial class Object
    {
        public static explicit operator int(Object value) => Convert.ToInt32(Unboxed(value));
        public static explicit operator long(Object value) => Convert.ToInt64(Unboxed(value));
        public static explicit operator bool(Object value) => Convert.ToBoolean(Unboxed(value));
        public static explicit operator double(Object value) => Convert.ToDouble(Unboxed(value));
        public static explicit operator float(Object value) => Convert.ToSingle(Unboxed(value));

        /// <summary>The value a boxed number or boolean holds; a null or another object cannot be cast, as in Java.</summary>
        static object Unboxed(Object value)
        {
            if (value == null)
                throw new NullPointerException();
            object unwrapped = Unwrap(value);
            if (unwrapped is IConvertible && !(unwrapped is string))
                return unwrapped;
            throw new InvalidCastException(value.GetType().FullName + " cannot be cast to a number");
        }
    }
}
