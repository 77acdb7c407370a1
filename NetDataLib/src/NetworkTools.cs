/*
 * Picks a random host address inside a network. It keeps the network bits of the network address,
 * fills the host bits at random, and tries again until the host part is neither all zeros nor all
 * ones. The byte-wise code works for any address length where the network and the mask have the
 * same number of bytes.
 */
using System;
using System.Net;

namespace NetDataLib
{
    /// <summary>
    /// Addressing of the LinkBox network (172.26.0.0/16), worked out without sending any traffic.
    /// </summary>
    public static class NetworkTools
    {
        public static readonly IPAddress LinkBoxIPv4Network = IPAddress.Parse("172.26.0.0");
        public static readonly IPAddress LinkBoxIPv4Mask = IPAddress.Parse("255.255.0.0");

        private static readonly Random sRandom = new Random();

        /// <summary>
        /// A random host address inside the network, never its network or broadcast address.
        /// </summary>
        public static IPAddress SuggestAddress(IPAddress network, IPAddress mask)
        {
            byte[] net = network.GetAddressBytes();
            byte[] msk = mask.GetAddressBytes();
            byte[] result = new byte[net.Length];
            // Random is not thread-safe, so concurrent callers share it under this lock.
            lock (sRandom)
            {
                do
                {
                    for (int i = 0; i < net.Length; i++)
                        result[i] = (byte)((net[i] & msk[i]) | (sRandom.Next(256) & ~msk[i]));
                }
                while (IsAllHostBits(result, msk, 0) || IsAllHostBits(result, msk, 0xFF));
            }
            return new IPAddress(result);
        }

        private static bool IsAllHostBits(byte[] address, byte[] mask, int bits)
        {
            for (int i = 0; i < address.Length; i++)
                if ((address[i] & ~mask[i] & 0xFF) != (bits & ~mask[i] & 0xFF))
                    return false;
            return true;
        }
    }
}
