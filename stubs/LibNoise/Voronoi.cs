// Stand-in for LibNoise's Voronoi generator: each unit cell (after scaling by the frequency) holds
// one seed point; a point takes the value of the cell whose seed point is nearest, times the
// displacement, plus, when distance is on, its distance to that seed point.
using System;
using LibNoise.Unity;

namespace LibNoise.Generator
{
    public class Voronoi : ModuleBase
    {
        public double Frequency;
        public double Displacement;
        public int Seed;
        public bool UseDistance;

        public Voronoi(double frequency, double displacement, int seed, bool distance) : base(0)
        {
            Frequency = frequency;
            Displacement = displacement;
            Seed = seed;
            UseDistance = distance;
        }

        public override double GetValue(double x, double y, double z)
        {
            x *= Frequency; y *= Frequency; z *= Frequency;
            int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y), zi = (int)Math.Floor(z);
            double best = double.MaxValue;
            int bx = 0, by = 0, bz = 0;
            for (int cz = zi - 1; cz <= zi + 1; cz++)
                for (int cy = yi - 1; cy <= yi + 1; cy++)
                    for (int cx = xi - 1; cx <= xi + 1; cx++)
                    {
                        double px = cx + Lattice.Hash(cx, cy, cz, Seed) / 2147483648.0;
                        double py = cy + Lattice.Hash(cx, cy, cz, Seed + 1) / 2147483648.0;
                        double pz = cz + Lattice.Hash(cx, cy, cz, Seed + 2) / 2147483648.0;
                        double d = (px - x) * (px - x) + (py - y) * (py - y) + (pz - z) * (pz - z);
                        if (d < best) { best = d; bx = cx; by = cy; bz = cz; }
                    }
            // The nearest seed point is at most sqrt(3) away; the distance over that bound spans
            // 0..1, the range of the generator's layer places.
            double dist = UseDistance ? Math.Sqrt(best / 3) : 0;
            return dist + Displacement * Lattice.Value(bx, by, bz, Seed);
        }
    }
}
