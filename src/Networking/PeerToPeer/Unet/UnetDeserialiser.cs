/*
 * Reads peer-to-peer values back from a Unity NetworkReader, which is the inverse of
 * UnetSerialiser. A table keyed by exact type maps each supported type to one reader call. Any
 * other type goes to PeerToPeerHelper, which may call back into this deserialiser. Values have to
 * be read in the same order and with the same types in which they were written, because the stream
 * itself carries no type tags.
 */
namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using System;
	using Lanvivia.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Networking;

	public class UnetDeserialiser : BasePeerToPeerDeserialiser
	{
		private readonly NetworkReader reader;

		/// <summary>
		/// Must stay in step with UnetSerialiser's writer table. Signed int and long come back
		/// through packed unsigned reads and a cast. For example, -1 is written as the uint
		/// 4294967295, and casting that back to int gives -1 again. The tuple entry reads item1 and
		/// then item2, which is the order the writer uses.
		/// </summary>
		private static readonly Dictionary<Type, NetworkReaderObjectDelegate> networkReaderObjectDelegatesByType = new Dictionary<Type, NetworkReaderObjectDelegate>
		{
			{ typeof(bool),						(NetworkReader reader) => reader.ReadBoolean() },
			{ typeof(byte),						(NetworkReader reader) => reader.ReadByte() },
			{ typeof(char),						(NetworkReader reader) => reader.ReadChar() },
			{ typeof(double),					(NetworkReader reader) => reader.ReadDouble() },
			{ typeof(short),					(NetworkReader reader) => reader.ReadInt16() },
			{ typeof(int),						(NetworkReader reader) => (int)reader.ReadPackedUInt32() }, // Because WritePackedUInt32 was used to serialise.
			{ typeof(long),						(NetworkReader reader) => (long)reader.ReadPackedUInt64() },
			{ typeof(sbyte),					(NetworkReader reader) => reader.ReadSByte() },
			{ typeof(float),					(NetworkReader reader) => reader.ReadSingle() },
			{ typeof(string),					(NetworkReader reader) => reader.ReadString() },
			{ typeof(ushort),					(NetworkReader reader) => reader.ReadUInt16() },
			{ typeof(uint),						(NetworkReader reader) => reader.ReadPackedUInt32() },
			{ typeof(ulong),					(NetworkReader reader) => reader.ReadPackedUInt64() },
			{ typeof(Color),					(NetworkReader reader) => reader.ReadColor() },
			{ typeof(Color32),					(NetworkReader reader) => reader.ReadColor32() },
			{ typeof(GameObject),				(NetworkReader reader) => reader.ReadGameObject() },
			{ typeof(Matrix4x4),				(NetworkReader reader) => reader.ReadMatrix4x4() },
			{ typeof(Plane),					(NetworkReader reader) => reader.ReadPlane() },
			{ typeof(Quaternion),				(NetworkReader reader) => reader.ReadQuaternion() },
			{ typeof(Ray),						(NetworkReader reader) => reader.ReadRay() },
			{ typeof(Rect),						(NetworkReader reader) => reader.ReadRect() },
			{ typeof(Transform),				(NetworkReader reader) => reader.ReadTransform() },
			{ typeof(Vector2),					(NetworkReader reader) => reader.ReadVector2() },
			{ typeof(Vector3),					(NetworkReader reader) => reader.ReadVector3() },
			{ typeof(Lanvivia.Tuple<Vector3, Vector3>), (NetworkReader reader) => new Lanvivia.Tuple<Vector3, Vector3>(reader.ReadVector3(), reader.ReadVector3()) },
			{ typeof(Vector4),					(NetworkReader reader) => reader.ReadVector4() },
			{ typeof(NetworkHash128),			(NetworkReader reader) => reader.ReadNetworkHash128() },
			{ typeof(NetworkInstanceId),		(NetworkReader reader) => reader.ReadNetworkId() },
			{ typeof(NetworkIdentity),			(NetworkReader reader) => reader.ReadNetworkIdentity() },
			{ typeof(NetworkSceneId),			(NetworkReader reader) => reader.ReadSceneId() }
		};

		/// <summary>
		/// Returns the value boxed, so DeserialiseAsPrimitive can hand any table entry back as
		/// object.
		/// </summary>
		private delegate object NetworkReaderObjectDelegate(NetworkReader reader);

		/// <summary>
		/// Creates its own empty reader, so nothing can be read until data reaches it some other
		/// way.
		/// </summary>
		public UnetDeserialiser()
		{
			this.reader = new NetworkReader();
		}

		public UnetDeserialiser(byte[] buffer)
		{
			this.reader = new NetworkReader(buffer);
		}

		/// <summary>
		/// Shares the caller's reader, so every read here advances that reader's position.
		/// </summary>
		public UnetDeserialiser(NetworkReader reader)
		{
			this.reader = reader;
		}

		/// <summary>
		/// Packed encoding, the counterpart of UnetSerialiser.Serialise(uint).
		/// </summary>
		protected override uint DeserialiseAsUint()
		{
			return this.reader.ReadPackedUInt32();
		}

		/// <summary>
		/// The lookup matches exact types only. Enums and other types not in the table are passed
		/// on to the helper together with this deserialiser.
		/// </summary>
		protected override object DeserialiseAsPrimitive(Type type)
		{
			NetworkReaderObjectDelegate reader;

			if (UnetDeserialiser.networkReaderObjectDelegatesByType.TryGetValue(type, out reader))
			{
				return reader(this.reader);
			}
			else
			{
				// Could be an enum, etc.
				return PeerToPeerHelper.Deserialisation.Deserialise(type, this);
			}
		}

		/// <summary>
		/// Reads the length prefix that UnetSerialiser.SerialiseBytesWithCount wrote, then reads
		/// that many bytes.
		/// </summary>
		public override byte[] DeserialiseBytesWithCount()
		{
			return this.reader.ReadBytesAndSize();
		}

		/// <summary>
		/// The stream holds no length here, so numBytes must equal the count written by
		/// SerialiseSpecifiedNumberOfBytes.
		/// </summary>
		public override byte[] DeserialiseSpecifiedNumberOfBytes(int numBytes)
		{
			return this.reader.ReadBytes(numBytes);
		}
	}
}
