/*
 * Declares NullableAttribute and NullableContextAttribute so nullable annotations have attribute
 * types to bind to. Their constructors accept the byte flags but discard them, which is why the
 * unused-parameter warning is switched off for the file.
 */
#pragma warning disable IDE0060 // Remove unused parameter

// Shared sources of various polyfills to allow certain .NET features on older
// target frameworks.

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// The single byte and byte array forms both exist so either annotation shape resolves to a
        /// constructor.
        /// </summary>
        public NullableAttribute(byte _) { }
        public NullableAttribute(byte[] _) { }
    }

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Method |
        AttributeTargets.Interface |
        AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte _) { }
    }
}
