/*
 * A callback whose returned UpdateState decides whether it stays registered.
 */
namespace Lanvivia.Execution
{
	public delegate UpdateState UpdateDelegate();
}
