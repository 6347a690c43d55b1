/*
 * IError holding a message and an optional log category. The message-only constructor leaves the
 * category null.
 */
namespace Lanvivia.Error
{
    public class LogError : IError
    {
        private readonly string logCategory;
        private readonly string message;

        public LogError(string logCategory, string message)
        {
            this.logCategory = logCategory;
            this.message = message;
        }

        public LogError(string message)
        {
            this.message = message;
        }

        public void Log()
        {
        }
    }
}
