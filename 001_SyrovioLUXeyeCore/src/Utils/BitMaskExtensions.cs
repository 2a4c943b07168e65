namespace Syrovio.LUXeye.Core.Utils
{
    /// <summary>
    /// Bits of a byte given by their mask (1, 2, 4, 8 ...), called on the byte, as the network
    /// parameters do. Utils.IsBitSet, SetBit and ResetBit take the bit's number instead.
    /// </summary>
    public static class BitMaskExtensions
    {
        public static bool IsBitSet(this byte value, byte mask)
        {
            return (value & mask) == mask;
        }

        public static byte SetBit(this byte value, byte mask)
        {
            return (byte)(value | mask);
        }

        public static byte ResetBit(this byte value, byte mask)
        {
            return (byte)(value & ~mask);
        }
    }
}
