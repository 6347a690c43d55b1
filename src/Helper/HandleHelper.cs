namespace Lanvivia.Helper
{
	public static class HandleHelper
	{
		/// <summary>
		/// Cancels the handle if there is one and leaves the reference at its default.
		/// </summary>
		public static void CancelAndMakeDefault<THandle>(ref THandle handle) where THandle : IHandle
		{
			if (handle != null)
			{
				handle.Cancel();
			}

			handle = default(THandle);
		}
	}
}
