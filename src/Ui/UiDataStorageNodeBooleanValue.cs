/*
 * Boolean value node that BooleanValue holders can reference; its constructor only calls the base
 * constructor.
 */
using Lanvivia.Collections.Generic;
using Lanvivia.Execution;

namespace Lanvivia.Ui
{
    public class UiDataStorageNodeBooleanValue : UiDataStorageNodeValue<bool>
    {
        public UiDataStorageNodeBooleanValue() : base()
        {
        }
    }
}
