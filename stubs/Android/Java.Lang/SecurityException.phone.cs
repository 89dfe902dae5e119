// Stand-in for Mono.Android's Java.Lang.SecurityException: what the device throws when the app lacks a permission.
namespace Java.Lang
{
    public partial class SecurityException : RuntimeException
    {
        public SecurityException(string message) : base(message) { }
    }
}
