// Stand-in for Sirenix.Serialization (Odin's serializer): the marker attribute for members Odin saves.
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OdinSerializeAttribute : Attribute { }
}
