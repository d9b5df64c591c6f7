// Stand-in for the FastNoise library, which no package registry here serves: a small
// replacement of our own writing with only the member the game calls, GetWhiteNoise.
using System;

/// <summary>
/// Seeded white noise: the same seed and point always give the same value in -1..1.
/// </summary>
public class FastNoise
{
    int seed;

    public FastNoise(int seed = 1337)
    {
        this.seed = seed;
    }

    public float GetWhiteNoise(float x, float y)
    {
        // Mixes the bit patterns of both coordinates with the seed, then scrambles the result.
        uint h = (uint)seed * 0x9E3779B9u;
        h ^= (uint)BitConverter.SingleToInt32Bits(x) * 0x85EBCA6Bu;
        h = (h << 13) | (h >> 19);
        h ^= (uint)BitConverter.SingleToInt32Bits(y) * 0xC2B2AE35u;
        h ^= h >> 16;
        h *= 0x7FEB352Du;
        h ^= h >> 15;
        h *= 0x846CA68Bu;
        h ^= h >> 16;
        return h / (float)uint.MaxValue * 2f - 1f;
    }
}
