/*
 * Work that ExecutionQueue stores and later runs by calling Execute.
 */
namespace Lanvivia.Execution
{
	public interface IExecutable
	{
		void Execute();
	}
}
