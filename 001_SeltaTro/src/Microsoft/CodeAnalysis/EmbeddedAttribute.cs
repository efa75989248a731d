namespace Microsoft.CodeAnalysis
{
    /// <inheritdoc cref="System.Runtime.CompilerServices.CompilerGeneratedAttribute" />
    internal sealed class EmbeddedAttribute : global::System.Attribute
    {
    }
}
