// Stand-in for LibNoise's QualityMode, with the lattice noise that Voronoi and Billow share here:
// a hash of the integer lattice point and the seed, and gradient noise smoothed by the quality.
using System;

namespace LibNoise
{
    public enum QualityMode { Low, Medium, High }

    internal static class Lattice
    {
        /// <summary>A hash of a lattice point, spread over 0..2^31: each coordinate in turn is
        /// folded into the seed and the bits mixed by xor-shifts and odd multipliers.</summary>
        internal static int Hash(int x, int y, int z, int seed)
        {
            uint h = Mix((uint)seed);
            h = Mix(h ^ (uint)x);
            h = Mix(h ^ (uint)y);
            h = Mix(h ^ (uint)z);
            return (int)(h & 0x7fffffff);
        }

        static uint Mix(uint h)
        {
            unchecked
            {
                h ^= h >> 16; h *= 0x7feb352d;
                h ^= h >> 15; h *= 0x846ca68b;
                return h ^ (h >> 16);
            }
        }

        /// <summary>A value in -1..1 for a lattice point.</summary>
        internal static double Value(int x, int y, int z, int seed) => 1.0 - Hash(x, y, z, seed) / 1073741824.0;

        static double Curve(double t, QualityMode q) => q switch
        {
            QualityMode.Low => t,
            QualityMode.Medium => t * t * (3 - 2 * t),
            _ => t * t * t * (t * (t * 6 - 15) + 10),
        };

        static double Dot(int ix, int iy, int iz, double x, double y, double z, int seed)
        {
            // One of the twelve cube edge directions, picked by the hash.
            int h = Hash(ix, iy, iz, seed) % 12;
            double u = h < 8 ? x : y, v = h < 4 ? y : z;
            return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
        }

        /// <summary>Gradient noise, mostly within -1..1, zero on every lattice point.</summary>
        internal static double Gradient(double x, double y, double z, int seed, QualityMode q)
        {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y), z0 = (int)Math.Floor(z);
            double fx = x - x0, fy = y - y0, fz = z - z0;
            double sx = Curve(fx, q), sy = Curve(fy, q), sz = Curve(fz, q);
            double L(double a, double b, double t) => a + (b - a) * t;
            double C(int dx, int dy, int dz) => Dot(x0 + dx, y0 + dy, z0 + dz, fx - dx, fy - dy, fz - dz, seed);
            return L(L(L(C(0, 0, 0), C(1, 0, 0), sx), L(C(0, 1, 0), C(1, 1, 0), sx), sy),
                     L(L(C(0, 0, 1), C(1, 0, 1), sx), L(C(0, 1, 1), C(1, 1, 1), sx), sy), sz);
        }
    }
}
