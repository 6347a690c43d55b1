// A stand-in for the engine's NetworkHash128, not the engine: a 128-bit asset id held as sixteen
// bytes, i0 first, compared by value.
using System;

namespace UnityEngine.Networking
{
    [Serializable]
    public struct NetworkHash128
    {
        public byte i0;
        public byte i1;
        public byte i2;
        public byte i3;
        public byte i4;
        public byte i5;
        public byte i6;
        public byte i7;
        public byte i8;
        public byte i9;
        public byte i10;
        public byte i11;
        public byte i12;
        public byte i13;
        public byte i14;
        public byte i15;
    }
}
