// Stand-in for the support library's Android.Support.Annotation.NonNullAttribute: marks a parameter that must not be null.
using System;

namespace Android.Support.Annotation
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.ReturnValue)]
    public sealed partial class NonNullAttribute : Attribute
    {
    }
}
