/*
 * Unity PropertyAttribute with no data, used only as a marker on serialized fields.
 */
using UnityEngine;

namespace Lanvivia.DataManagement
{
    public class DataStorageNodeIdentifierAttribute : PropertyAttribute
    {
        public DataStorageNodeIdentifierAttribute()
        {
        }
    }
}
