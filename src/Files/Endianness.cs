using System;

namespace cylerel.Files
{
    /// <summary>
    /// Byte order.
    /// </summary>
    public enum Endianness
    {
        /// <summary>
        /// Little endian (Low-order byte first)
        /// </summary>
        LittleEndian,
        /// <summary>
        /// Big endian (Higher-order byte is fist)
        /// </summary>
        BigEndian
    }
}
