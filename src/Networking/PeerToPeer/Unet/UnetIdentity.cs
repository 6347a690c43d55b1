/*
 * A network behaviour that carries one synchronised value, the connection id of its owner. Unity's
 * generated sync-var code is written out by hand here. The setter marks dirty bit 1, and
 * OnSerialize and OnDeserialize write and read the value in matching layouts.
 */
namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using Lanvivia.Hierarchy;
	using UnityEngine;
	using UnityEngine.Networking;

	public class UnetIdentity : UnetBehaviour
	{
		/// <summary>
		/// Starts as the server's connection number until it is set or synchronised.
		/// </summary>
		[SyncVar]
		private int internalConnectionId = UnetConnectionId.serverId.connectionId;

		protected IInitialiser initialiser
		{
			get;
			set;
		}

		/// <summary>
		/// Builds a new UnetConnectionId from the stored number on every read. The setter casts to
		/// UnetConnectionId and goes through NetworkinternalConnectionId so that the change is
		/// marked dirty.
		/// </summary>
		public IPeerToPeerConnectionId connectionId
		{
			get
			{
				return new UnetConnectionId(this.internalConnectionId);
			}

			protected set
			{
				this.NetworkinternalConnectionId = ((UnetConnectionId)value).connectionId;
			}
		}

		public virtual void Setup(IInitialiser initialiser)
		{
			this.initialiser = initialiser;
		}

		private void UNetVersion() { } // To stop unity Warning (https://forum.unity.com/threads/unet-networkbehaviour-confusion.247299/)

		public int NetworkinternalConnectionId
		{
			get
			{
				return this.internalConnectionId;
			}

			set
			{
				// Dirty bit 1 is the one that OnSerialize and OnDeserialize test.
				this.SetSyncVar(value, ref this.internalConnectionId, 1u);
			}
		}

		/// <summary>
		/// A full write sends only the id, with no mask. Otherwise the dirty mask is sent first and
		/// the id follows only if bit 1 is set. For example, dirty bits 1 with id 3 writes 1 then
		/// 3, while dirty bits 0 writes just 0 and returns only what the base reported.
		/// </summary>
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			bool theWriterContainsAdditionalInformation = base.OnSerialize(writer, forceAll);
			if (forceAll)
			{
				writer.WritePackedUInt32((uint)this.internalConnectionId);
				return true;
			}

			bool theWriterContainsSyncVarInformation = false;
			if ((base.syncVarDirtyBits & 1u) != 0u)
			{
				if (!theWriterContainsSyncVarInformation)
				{
					writer.WritePackedUInt32(base.syncVarDirtyBits);
					theWriterContainsSyncVarInformation = true;
				}

				writer.WritePackedUInt32((uint)this.internalConnectionId);
			}

			if (!theWriterContainsSyncVarInformation)
			{
				writer.WritePackedUInt32(base.syncVarDirtyBits);
			}

			return theWriterContainsSyncVarInformation || theWriterContainsAdditionalInformation;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);

			// Mirrors the full write: only the id is read, with no mask before it.
			if (initialState)
			{
				this.internalConnectionId = (int)reader.ReadPackedUInt32();
				return;
			}
			
			// The mask is always present in a non-initial update, so it must be read even when the
			// id did not change.
			int dirtyMask = (int)reader.ReadPackedUInt32();

			// Mask is set if the NetworkBehaviour has been flagged as dirty
			if ((dirtyMask & 1) != 0)
			{
				this.internalConnectionId = (int)reader.ReadPackedUInt32();
			}
		}
	}
}
