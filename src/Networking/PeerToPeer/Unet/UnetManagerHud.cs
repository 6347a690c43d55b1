namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using UnityEngine;
	using UnityEngine.Networking;

	/// <summary>
	/// The network HUD beside the UnetManager: the connection state, and buttons that start a host
	/// or a client and stop. Its rows are scaled by scale and moved down by offsetY.
	/// </summary>
	public class UnetManagerHud : MonoBehaviour
	{
		private const float RowWidth = 200f;
		private const float RowHeight = 20f;
		private const float Margin = 10f;

		public float scale = 1f;

		public float offsetY;

		private int row;

		private Rect NextRow()
		{
			Rect rect = new Rect(Margin * this.scale, this.offsetY + (Margin + (this.row * RowHeight)) * this.scale, RowWidth * this.scale, RowHeight * this.scale);
			++this.row;

			return rect;
		}

		private void OnGUI()
		{
			UnetManager manager = GetComponent<UnetManager>();
			NetworkClient client = manager.client;
			this.row = 0;

			if (!NetworkServer.active && client == null)
			{
				if (GUI.Button(NextRow(), "Host"))
				{
					manager.StartHost();
				}

				if (GUI.Button(NextRow(), "Client"))
				{
					manager.StartClient();
				}

				return;
			}

			if (NetworkServer.active)
			{
				GUI.Label(NextRow(), "Server: active");
			}

			if (client != null)
			{
				GUI.Label(NextRow(), client.isConnected ? "Client: connected" : "Client: connecting");
			}

			if (GUI.Button(NextRow(), "Stop"))
			{
				manager.StopHost();
			}
		}
	}
}
