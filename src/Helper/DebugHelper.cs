using UnityEngine;

namespace Lanvivia.Helper
{
	public static class DebugHelper
	{
		/// <summary>
		/// How a debug line is drawn: its colour and how long it stays, in frames.
		/// </summary>
		public class LineAttributes
		{
			public readonly Color color;
			public readonly int duration;

			public LineAttributes(Color color, int duration)
			{
				this.color = color;
				this.duration = duration;
			}
		}
	}
}
