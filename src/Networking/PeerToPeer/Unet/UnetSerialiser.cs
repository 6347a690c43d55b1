/*
 * Writes peer-to-peer values into a Unity NetworkWriter, and is the inverse of UnetDeserialiser. A
 * table keyed by exact type maps each supported type to one writer call. Any other type goes to
 * PeerToPeerHelper, which can write its parts back through this serialiser. GetBytes returns what
 * has been written so far.
 */
namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using System;
	using Lanvivia.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Networking;

	public class UnetSerialiser : BasePeerToPeerSerialiser
	{
		private readonly NetworkWriter writer;

		/// <summary>
		/// Must stay in step with UnetDeserialiser's reader table. Signed int and long are sent as
		/// packed unsigned values; for example, -1 becomes 4294967295 and the reader casts it back.
		/// The tuple is written item1 first and then item2.
		/// </summary>
		private static readonly Dictionary<Type, NetworkWriterObjectDelegate> networkWriterObjectDelegatesByType = new Dictionary<Type, NetworkWriterObjectDelegate>
		{
			{ typeof(bool),				(writer, value) => writer.Write((bool)value) },
			{ typeof(byte),				(writer, value) => writer.Write((byte)value) },
			{ typeof(char),				(writer, value) => writer.Write((char)value) },
			{ typeof(double),			(writer, value) => writer.Write((double)value) },
			{ typeof(short),			(writer, value) => writer.Write((short)value) },
			{ typeof(int),				(writer, value) => writer.WritePackedUInt32((uint)(int)value) }, // This cast feels ugly, but it converts from int to uint without losing data.
			{ typeof(long),				(writer, value) => writer.WritePackedUInt64((ulong)(long)value) },
			{ typeof(sbyte),			(writer, value) => writer.Write((sbyte)value) },
			{ typeof(float),			(writer, value) => writer.Write((float)value) },
			{ typeof(string),			(writer, value) => writer.Write((string)value) },
			{ typeof(ushort),			(writer, value) => writer.Write((ushort)value) },
			{ typeof(uint),				(writer, value) => writer.WritePackedUInt32((uint)value) },
			{ typeof(ulong),			(writer, value) => writer.WritePackedUInt64((ulong)value) },
			{ typeof(Color),			(writer, value) => writer.Write((Color)value) },
			{ typeof(Color32),			(writer, value) => writer.Write((Color32)value) },
			{ typeof(GameObject),		(writer, value) => writer.Write((GameObject)value) },
			{ typeof(Matrix4x4),		(writer, value) => writer.Write((Matrix4x4)value) },
			{ typeof(Plane),			(writer, value) => writer.Write((Plane)value) },
			{ typeof(Quaternion),		(writer, value) => writer.Write((Quaternion)value) },
			{ typeof(Ray),				(writer, value) => writer.Write((Ray)value) },
			{ typeof(Rect),				(writer, value) => writer.Write((Rect)value) },
			{ typeof(Transform),		(writer, value) => writer.Write((Transform)value) },
			{ typeof(Vector2),			(writer, value) => writer.Write((Vector2)value) },
			{ typeof(Vector3),			(writer, value) => writer.Write((Vector3)value) },
			{ typeof(Lanvivia.Tuple<Vector3, Vector3>), (writer, value) => { writer.Write(((Lanvivia.Tuple<Vector3, Vector3>)value).item1); writer.Write(((Lanvivia.Tuple<Vector3, Vector3>)value).item2); } },
			{ typeof(Vector4),			(writer, value) => writer.Write((Vector4)value) },
			{ typeof(NetworkHash128),	(writer, value) => writer.Write((NetworkHash128)value) },
			{ typeof(NetworkInstanceId),(writer, value) => writer.Write((NetworkInstanceId)value) },
			{ typeof(NetworkIdentity),	(writer, value) => writer.Write((NetworkIdentity)value) },
			{ typeof(NetworkSceneId),	(writer, value) => writer.Write((NetworkSceneId)value) }
		};

		/// <summary>
		/// Takes the value boxed; each entry casts it back to its own type.
		/// </summary>
		private delegate void NetworkWriterObjectDelegate(NetworkWriter writer, object value);

		public UnetSerialiser()
		{
			this.writer = new NetworkWriter();
		}

		/// <summary>
		/// Shares the caller's writer, so anything written here is appended to that writer's
		/// content.
		/// </summary>
		public UnetSerialiser(NetworkWriter writer)
		{
			this.writer = writer;
		}

		public byte[] GetBytes()
		{
			return this.writer.ToArray();
		}

		/// <summary>
		/// Packed encoding; UnetDeserialiser.DeserialiseAsUint reads it back.
		/// </summary>
		protected override void Serialise(uint value)
		{
			this.writer.WritePackedUInt32(value);
		}

		/// <summary>
		/// The lookup uses the exact type, and anything not in the table goes to PeerToPeerHelper.
		/// Null, a string sync var's default, is written as a string, which the writer sends empty.
		/// </summary>
		protected override void SerialiseAsPrimitiveType(object value)
		{
			Type type = (value ?? string.Empty).GetType();
			NetworkWriterObjectDelegate writer;
			if (UnetSerialiser.networkWriterObjectDelegatesByType.TryGetValue(type, out writer))
			{
				writer(this.writer, value);
			}
			else
			{
				// Could be enum, etc.
				PeerToPeerHelper.Serialisation.Serialise(type, value, this);
			}
		}

		/// <summary>
		/// A length prefix is written before the bytes so that DeserialiseBytesWithCount can read
		/// them without being told the count.
		/// </summary>
		public override void SerialiseBytesWithCount(byte[] bytes)
		{
			this.writer.WriteBytesAndSize(bytes, bytes.Length);
		}

		/// <summary>
		/// No length is written, so the reader has to be given numBytes separately.
		/// </summary>
		public override void SerialiseSpecifiedNumberOfBytes(byte[] bytes, int numBytes)
		{
			this.writer.Write(bytes, numBytes);
		}
	}
}
