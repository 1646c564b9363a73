// Stand-in for the DataSecurity package: numbers kept masked in memory. The default value reads 0.
using System;

namespace DataSecurity {
    public struct SafeInt {
        readonly int _masked, _mask;
        public SafeInt(int value) { _mask = System.Random.Shared.Next(); _masked = value ^ _mask; }
        public int GetValue() => _masked ^ _mask;
    }

    public struct SafeFloat {
        readonly int _masked, _mask;
        public SafeFloat(float value) { _mask = System.Random.Shared.Next(); _masked = BitConverter.SingleToInt32Bits(value) ^ _mask; }
        public float GetValue() => BitConverter.Int32BitsToSingle(_masked ^ _mask);
        public override string ToString() => GetValue().ToString();
    }
}
