// Stand-in for Mono.Android's Android.Runtime.Extensions.JavaCast: here every Java object is the managed object itself,
// so the cast is a checked .NET cast (InvalidCastException when the object is not of the type, as Xamarin throws).
using System;

namespace Android.Runtime
{
    public static partial class Extensions
    {
        public static TResult JavaCast<TResult>(this Java.Lang.Object instance) where TResult : class
        {
            if (instance == null)
                return null;
            return instance as TResult ?? throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType().FullName + "' to type '" + typeof(TResult).FullName + "'.");
        }
    }
}
