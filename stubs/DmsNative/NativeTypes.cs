// Stand-in of the native media-server library: the native result blocks that Module1 hands to the wrapper.
using System;

namespace DMSLibWrapper
{
    /// <summary>A page of browse results: <c>count</c> entries in <c>list</c>.</summary>
    internal unsafe struct _PC_LMC_Info
    {
        public int count;
        public _PC_LMC_ObjectInfo* list;
    }

    /// <summary>One entry: <c>type</c> 1 points at a container block (LMC_ContainerInfo layout), 2 at an item block (LMC_ItemInfo layout).</summary>
    internal unsafe struct _PC_LMC_ObjectInfo
    {
        public int type;
        public void* info;
    }

    /// <summary>Opaque: a pointer to it points at an item block in the LMC_ItemInfo layout.</summary>
    internal struct _PC_LMC_ItemInfo
    {
    }
}

#if !NETFRAMEWORK
namespace Microsoft.VisualC
{
    // The two attributes msclr/DMSLibWrapper.cs carries live in the .NET Framework's Microsoft.VisualC only.
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class MiscellaneousBitsAttribute : Attribute
    {
        public MiscellaneousBitsAttribute(int miscellaneousBits) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class DebugInfoInPDBAttribute : Attribute
    {
    }
}
#endif
