/*
 * Empty INotification type with no fields, so only its type carries meaning.
 */
using Lanvivia.NotificationManagement;

namespace Lanvivia.Ui
{
	public class ScreenHasStoppedBeingOccludedByUiNotification : INotification
	{
	}
}
