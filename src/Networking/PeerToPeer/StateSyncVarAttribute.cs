/*
 * Marker attribute for fields or properties; at most one is allowed per member.
 */
using System;

namespace Lanvivia.Networking.PeerToPeer
{
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property,
                             AllowMultiple = false)]
    public class StateSyncVarAttribute : Attribute
    {
    }
}
