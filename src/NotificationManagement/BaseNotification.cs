/*
 * Common base for notifications, giving each one the shared TypeHelper debug string from ToString.
 */
namespace Lanvivia.NotificationManagement
{
    public abstract class BaseNotification : INotification
    {
        protected BaseNotification()
        {
        }

        public override string ToString()
        {
            return Lanvivia.Helper.TypeHelper.GetDebugString(this);
        }
    }

}
