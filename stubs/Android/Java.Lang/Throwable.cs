// Stand-in for Mono.Android's Java.Lang.Throwable, Exception, Thread and their uncaught-exception handler.
using System;
using System.Diagnostics;

namespace Java.Lang
{
    public partial class Throwable : System.Exception
    {
        public Throwable() { }

        public Throwable(string message) : base(message) { }

        public Throwable(string message, System.Exception cause) : base(message, cause) { }

        /// <summary>The .NET exception this throwable carries, when made by FromException.</summary>
        public System.Exception Wrapped { get; private set; }

        public Throwable Cause
        {
            get
            {
                var inner = (Wrapped ?? this).InnerException;
                return inner == null ? null : FromException(inner);
            }
        }

        public override string Message => Wrapped != null ? Wrapped.Message : base.Message;

        public static Throwable FromException(System.Exception e)
        {
            if (e == null)
                return null;
            if (e is Throwable t)
                return t;
            return new Throwable(e.Message) { Wrapped = e };
        }

        public StackTraceElement[] GetStackTrace()
        {
            // A .NET exception has frames only once it is thrown, so a throwable never thrown
            // gives an empty array here, while Java records the stack when the throwable is made.
            var trace = new StackTrace(Wrapped ?? this, true);
            var frames = trace.GetFrames() ?? new StackFrame[0];
            var elements = new StackTraceElement[frames.Length];
            for (int i = 0; i < frames.Length; i++)
            {
                var method = frames[i].GetMethod();
                elements[i] = new StackTraceElement(method?.DeclaringType?.FullName ?? "?", method?.Name ?? "?",
                    frames[i].GetFileName(), frames[i].GetFileLineNumber());
            }
            return elements;
        }

        public override string ToString()
        {
            var e = Wrapped ?? (System.Exception)this;
            string name = Wrapped != null ? Wrapped.GetType().FullName : GetType().FullName;
            // This differs from Java in three ways. The name is the .NET one,
            // "Java.Lang.IllegalArgumentException" rather than
            // "java.lang.IllegalArgumentException". An empty message is dropped, where Java keeps
            // "name: ". A throwable made without a message shows .NET's default "Exception of type
            // ... was thrown." text, where Java shows the name alone.
            return string.IsNullOrEmpty(e.Message) ? name : name + ": " + e.Message;
        }
    }

    public partial class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception cause) : base(message, cause) { }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
        public RuntimeException(string message, System.Exception cause) : base(message, cause) { }
    }

    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public partial class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }

    public partial class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException() { }
        public IndexOutOfBoundsException(string message) : base(message) { }
    }

    public partial class StackTraceElement : Object
    {
        public StackTraceElement(string declaringClass, string methodName, string fileName, int lineNumber)
        {
            ClassName = declaringClass;
            MethodName = methodName;
            FileName = fileName;
            LineNumber = lineNumber;
        }

        public string ClassName { get; }
        public string MethodName { get; }
        public string FileName { get; }
        public int LineNumber { get; }

        public override string ToString() =>
            ClassName + "." + MethodName + "(" + (FileName == null ? "Unknown Source" : System.IO.Path.GetFileName(FileName) + ":" + LineNumber) + ")";
    }

    public partial class Thread : Object
    {
        [ThreadStatic] static Thread current;

        Thread(System.Threading.Thread thread) { Managed = thread; }

        /// <summary>The .NET thread this Java thread is.</summary>
        public System.Threading.Thread Managed { get; }

        public string Name => Managed.Name ?? ("Thread-" + Managed.ManagedThreadId);

        public static Thread CurrentThread() => current ?? (current = new Thread(System.Threading.Thread.CurrentThread));

        public override string ToString() => "Thread[" + Name + "]";

        public partial interface IUncaughtExceptionHandler
        {
            void UncaughtException(Thread t, Throwable e);
        }

        /// <summary>The handler the process starts with: the app dies; the device records the crash.</summary>
        sealed class CrashHandler : Object, IUncaughtExceptionHandler
        {
            public void UncaughtException(Thread t, Throwable e) => Android.Device.AddRecord("crash", e.ToString(), e);
        }

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; } = new CrashHandler();

        /// <summary>A new process starts with the runtime's own handler.</summary>
        internal static void ResetDefaultUncaughtExceptionHandler() => DefaultUncaughtExceptionHandler = new CrashHandler();

        /// <summary>Hands an exception nothing caught to the default handler, as the runtime does.</summary>
        public static void DispatchUncaught(System.Exception e)
        {
            var handler = DefaultUncaughtExceptionHandler;
            handler?.UncaughtException(CurrentThread(), Throwable.FromException(e));
        }
    }
}
