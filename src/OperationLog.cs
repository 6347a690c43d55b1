namespace Lanvivia
{
	/// <summary>
	/// Holds no instance state. Only the static Category string carries information.
	/// </summary>
	public class OperationLog
	{
		/// <summary>
		/// The category for this log group.
		/// </summary>
		public static readonly string Category = "Lanvivia.AsynchronousOperation";

		public OperationLog()
		{
		}
	}
}
