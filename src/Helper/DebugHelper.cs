using UnityEngine;

namespace Lanvivia.Helper
{
	public static class DebugHelper
	{
		/// <summary>
		/// How a debug line is drawn: its colour and how long it stays, in seconds.
		/// </summary>
		public class LineAttributes
		{
			public readonly Color color;
			public readonly float duration;

			public LineAttributes(Color color, float duration)
			{
				this.color = color;
				this.duration = duration;
			}
		}

		/// <summary>
		/// Three lines of the given size crossing at the position, one along each axis.
		/// </summary>
		public static void DrawCrosshair(Vector3 position, float size, LineAttributes attributes)
		{
			Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
			foreach (Vector3 axis in axes)
			{
				Debug.DrawLine(position - axis * (size / 2f), position + axis * (size / 2f), attributes.color, attributes.duration);
			}
		}
	}
}
