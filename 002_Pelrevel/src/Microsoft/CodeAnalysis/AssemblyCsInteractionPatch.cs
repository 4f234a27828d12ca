/*
 * Defines internal EmbeddedAttribute and NullableAttribute types in the namespaces where nullable
 * reference annotations look for them, so this assembly can carry nullable metadata on its own.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte b)
        {
            // A single flag applies to the whole annotated type.
            this.NullableFlags = new byte[] { b };
        }

        public NullableAttribute(byte[] b)
        {
            this.NullableFlags = b;
        }
    }
}
