/*
 * A failure passed to OnFailed callbacks, which can log itself.
 */
namespace Lanvivia
{
    public interface IError
    {
        void Log();
    }
}
