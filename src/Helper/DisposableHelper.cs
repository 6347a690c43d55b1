using System;

namespace Lanvivia.Helper
{
	public static class DisposableHelper
	{
		/// <summary>
		/// Disposes the value if there is one and leaves the reference at its default.
		/// </summary>
		public static void DisposeAndMakeDefault<TDisposable>(ref TDisposable disposable) where TDisposable : IDisposable
		{
			if (disposable != null)
			{
				disposable.Dispose();
			}

			disposable = default(TDisposable);
		}
	}
}
