/*
 * Value node specialised for AspectRatioFitter aspect modes, adding nothing.
 */
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    public class UiDataStorageNodeAspectModeValue : UiDataStorageNodeEnumerationValue<AspectRatioFitter.AspectMode>
    {
    }
}
