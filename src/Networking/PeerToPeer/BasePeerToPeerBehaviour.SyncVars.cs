/*
 * Tracks a behaviour's synchronised variables and moves them over the network as a bit mask
 * followed by the values it selects. Each PeerToPeerSyncVar registers with one
 * PeerToPeerSyncHandler, which keeps the variables in registration order, so bit n of the mask
 * stands for the n-th variable. SetValue records the change on the variable and raises the
 * behaviour's dirty bit. Serialise then writes the initial state (the constant fields, then every
 * non-default value) or an update (only changed values), and it clears each written variable's
 * changed flag. Deserialise reads the same layout, so both ends must register the same variables
 * in the same order.
 */
using System;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Lanvivia.CodeGeneration;
using Lanvivia.Collections.Generic;
using Lanvivia.Logging;
using Lanvivia.Serialisation;
using Lanvivia.UnityWrapper;

namespace Lanvivia.Networking.PeerToPeer
{
    /// <summary>
    /// Marks fields or properties that travel only with the initial state, written and read by the
    /// attribute-driven object calls before the mask.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class PeerToPeerSyncConstantAttribute : Attribute
    { }

    public class PeerToPeerSyncHandler : IDisposable
    {
        public PeerToPeerSyncHandler(BasePeerToPeerBehaviour behaviour)
        {
            this.behaviour = behaviour;
            this.syncVars = new List<IPeerToPeerSyncVar>();
        }

        //// IDisposable
        public void Dispose()
        {
            // Unregister drops each variable's handler and events, so a later SetValue on a kept
            // variable no longer raises the behaviour's dirty bit.
            foreach (IPeerToPeerSyncVar syncVar in syncVars)
            {
                syncVar.Unregister(this);
            }

            this.behaviour = null;
            this.syncVars = null;
        }

        //// Internal Accessors
        public static class Manipulator
        {
            /// <summary>
            /// Called from PeerToPeerSyncVar.Register. The variable's position in the list becomes
            /// its bit index in every mask.
            /// </summary>
            public static void RegisterSyncVar(PeerToPeerSyncHandler handler, IPeerToPeerSyncVar syncVar)
            {
                handler.syncVars.Add(syncVar);
            }
        }

        //// Public Methods
        public void MarkAsChanged(IPeerToPeerSyncVar syncVar)
        {
            // One shared dirty flag covers all variables. Which variables changed is worked out
            // later from each variable's hasChanged in CalculateChangedBitMask.
            this.behaviour.SetDirtyBit(changedValueFlag);
        }

        /// <summary>
        /// Sets bit n when the n-th registered variable has changed. For example, with three
        /// variables where only the second and third changed, the result is 0b110 = 6.
        /// </summary>
        private UInt32 CalculateChangedBitMask()
        {
            UInt32 bits = 0u;
            int index = 0;
            foreach (IPeerToPeerSyncVar syncVar in syncVars)
            {
                if (syncVar.hasChanged)
                {
                    UInt32 indexBit = (1u << index);
                    bits = (bits | indexBit);
                }

                ++index;
            }

            return bits;
        }

        /// <summary>
        /// Uses the same bit layout as the changed mask, but a bit is set when the variable holds a
        /// non-default value, so default values cost no bytes in the initial state.
        /// </summary>
        private UInt32 CalculateNonDefaultBitMask()
        {
            UInt32 bits = 0u;
            int index = 0;
            foreach (IPeerToPeerSyncVar syncVar in syncVars)
            {
                if (!syncVar.isDefault)
                {
                    UInt32 indexBit = (1u << index);
                    bits = (bits | indexBit);
                }

                ++index;
            }

            return bits;
        }

        public void Deserialise(IPeerToPeerDeserialiser deserialiser, bool initialState)
        {
            // The initial state's constants come before the mask, as Serialise writes them.
            if (initialState)
            {
                deserialiser.DeserialiseObjectAttributes<PeerToPeerSyncConstantAttribute>(this.behaviour, bindingFlags);
            }

            UInt32 bits;
            deserialiser.Deserialise(out bits);

            if (bits > 0)
            {
                UInt32 index = 1;

                foreach (IPeerToPeerSyncVar syncVar in this.syncVars)
                {
                    // For example, with bits = 6 the first variable's bit is clear, so it is reset
                    // only for the initial state. The second and third values are then read in
                    // list order.
                    bool isDefault = ((bits & index) == 0);

                    if (isDefault)
                    {
                        // In an update a clear bit only means "unchanged", so the current value
                        // must be kept. Only in the initial state does a clear bit mean "default".
                        if (initialState)
                        {
                            syncVar.ResetToDefault();
                        }
                    }
                    else
                    {
                        syncVar.Deserialise(deserialiser);
                    }

                    index <<= 1;
                }
            }
            else if (initialState)
            {
                // An initial state with a zero mask means every variable was default on the
                // sender, and none were written.
                foreach (IPeerToPeerSyncVar syncVar in this.syncVars)
                {
                    syncVar.ResetToDefault();
                }
            }
        }

        /// <summary>
        /// Writes the mask, then each selected value in list order. Returns false when nothing but
        /// a zero mask was written.
        /// </summary>
        private bool Serialise(IPeerToPeerSerialiser serialiser, UInt32 bitMask)
        {
            serialiser.Serialise(bitMask);

            if (bitMask > 0)
            {
                UInt32 index = 1;

                foreach (IPeerToPeerSyncVar syncVar in this.syncVars)
                {
                    bool shouldSerialise = ((bitMask & index) != 0);
                    if (shouldSerialise)
                    {
                        syncVar.Serialise(serialiser);
                    }

                    index <<= 1;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Serialise(IPeerToPeerSerialiser serialiser, bool initialState)
        {
            if (initialState)
            {
                // Initial state - write constants and every non-default value
                UInt32 bits = CalculateNonDefaultBitMask();
                // Constants go out before the mask, the order Deserialise reads them in.
                serialiser.SerialiseObjectAttributes<PeerToPeerSyncConstantAttribute>(this.behaviour, bindingFlags);

                return Serialise(serialiser, bits);
            }
            else
            {
                // Update - write just the changed values
                UInt32 bits = CalculateChangedBitMask();

                return Serialise(serialiser, bits);
            }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("[PeerToPeerSyncHandler: ");

            foreach (IPeerToPeerSyncVar syncVar in syncVars)
            {
                builder.Append(syncVar.ToString());
                builder.Append(", ");
            }

            builder.Append("]");

            return builder.ToString();
        }

        //// Members
        private const BindingFlags bindingFlags = (BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        /// <summary>
        /// The behaviour dirty bit raised by MarkAsChanged.
        /// </summary>
        private const UInt32 changedValueFlag = (1u << 0);

        private BasePeerToPeerBehaviour behaviour;
        private List<IPeerToPeerSyncVar> syncVars;
    }

    /// <summary>
    /// Holds one value of TValue. It tracks whether the value differs from default(TValue) and
    /// whether it changed since it was last serialised. onValueChanged fires on every real change,
    /// local or from the network; onClientValueUpdatedByServer fires only after Deserialise.
    /// </summary>
    public class PeerToPeerSyncVar<TValue> : IPeerToPeerSyncVar, IPeerToPeerSerialisation, IPeerToPeerDeserialisation
    {
        public PeerToPeerSyncVar(string name, TValue initialValue = default(TValue))
        {
            bool isValueDefault = IsDefault(initialValue);

            this.onClientValueUpdatedByServer = null;
            this.onValueChanged = null;

            this.name = name;
            this.handler = null;

            this.hasChanged = false;
            this.internalCurrentValue = initialValue;
            this.isNonDefault = !isValueDefault;
        }

        public event Action<TValue, TValue> onClientValueUpdatedByServer;
        public event Action<TValue, TValue> onValueChanged;

        private TValue currentValue
        {
            get
            {
                return internalCurrentValue;
            }

            set
            {
                // Writing an equal value leaves the flags untouched and raises no event.
                if (!Equals(internalCurrentValue, value))
                {
                    TValue oldValue = internalCurrentValue;
                    bool isDefault = IsDefault(value);

                    internalCurrentValue = value;
                    isNonDefault = !isDefault;
                    hasChanged = true;

                    if (onValueChanged != null)
                    {
                        onValueChanged(oldValue, internalCurrentValue);
                    }
                }
            }
        }

        private static bool Equals(TValue lhsValue, TValue rhsValue)
        {
            // Uses IEquatable or an Equals override when TValue has one, and reference equality
            // otherwise.
            return (System.Collections.Generic.EqualityComparer<TValue>.Default.Equals(lhsValue, rhsValue));
        }

        private static bool IsDefault(TValue value)
        {
            return Equals(value, defaultValue);
        }

        //// IPeerToPeerSyncVar
        public bool isDefault
        {
            get
            {
                return !isNonDefault;
            }
        }

        public bool hasChanged { get; private set; }
        public string name { get; private set; }

        public void Register(PeerToPeerSyncHandler handler)
        {
            this.handler = handler;
            PeerToPeerSyncHandler.Manipulator.RegisterSyncVar(handler, this);
        }

        public void Unregister(PeerToPeerSyncHandler handler)
        {
            this.onClientValueUpdatedByServer = null;
            this.onValueChanged = null;
            this.handler = null;

            // The variable is not taken out of the handler's list; Dispose, the only caller shown,
            // discards that list itself.
            this.hasChanged = false;
        }

        public void ResetToDefault()
        {
            currentValue = defaultValue;
            // Going through the setter marks the variable as changed, so the flag is cleared
            // afterwards to keep a reset from being sent out as an update.
            hasChanged = false;
        }

        public void Deserialise(IPeerToPeerDeserialiser deserialiser)
        {
            TValue oldValue = currentValue;

            // Going through the setter raises onValueChanged and sets hasChanged when the incoming
            // value differs from the current one.
            currentValue = (TValue)deserialiser.DeserialiseObjectOfType(valueType);

            if (onClientValueUpdatedByServer != null)
            {
                // This fires for every value read, even one equal to the old value.
                onClientValueUpdatedByServer(oldValue, currentValue);
            }
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.SerialiseObjectOfType(valueType, currentValue);
            // Cleared once written, so the next update mask leaves this variable out until it
            // changes again.
            hasChanged = false;
        }

        //// Public Methods
        public void SetValue(TValue newValue)
        {
            // Only real changes notify the handler. Before Register there is no handler, but the
            // value and flags still update.
            if (!Equals(this.currentValue, newValue))
            {
                this.currentValue = newValue;

                if (handler != null)
                {
                    handler.MarkAsChanged(this);
                }
            }
        }

        public TValue GetValue()
        {
            return currentValue;
        }

        public override string ToString()
        {
            return ("[PeerToPeerSyncVarWrapper<" + typeof(TValue) + ">: " + "name=" + name + ", isDefault=" + isDefault + ", hasChanged=" + hasChanged + ", value=" + currentValue + "]");
        }


        //// Members
        private static readonly TValue defaultValue = default(TValue);
        private static readonly Type valueType = typeof(TValue);

        private PeerToPeerSyncHandler handler;
        private TValue internalCurrentValue;
        private bool isNonDefault;
    }
}
