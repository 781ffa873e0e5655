// Stand-in for LibNoise's Billow generator: octaves of gradient noise folded by their absolute
// value into billows; each octave scales the frequency by the lacunarity and the amplitude by the
// persistence, and the result is twice their weighted mean.
using System;
using LibNoise.Unity;

namespace LibNoise.Generator
{
    public class Billow : ModuleBase
    {
        public double Frequency;
        public double Lacunarity;
        public double Persistence;
        public int OctaveCount;
        public int Seed;
        public QualityMode Quality;

        public Billow(double frequency, double lacunarity, double persistence, int octaves, int seed, QualityMode quality) : base(0)
        {
            Frequency = frequency;
            Lacunarity = lacunarity;
            Persistence = persistence;
            OctaveCount = octaves;
            Seed = seed;
            Quality = quality;
        }

        public override double GetValue(double x, double y, double z)
        {
            double value = 0, amplitude = 1, total = 0;
            x *= Frequency; y *= Frequency; z *= Frequency;
            for (int o = 0; o < OctaveCount; o++)
            {
                value += Math.Abs(Lattice.Gradient(x, y, z, Seed + o, Quality)) * amplitude;
                total += amplitude;
                x *= Lacunarity; y *= Lacunarity; z *= Lacunarity;
                amplitude *= Persistence;
            }
            // Twice the amplitude-weighted mean of the folded octaves: mostly within 0..1.
            return total == 0 ? 0 : 2 * value / total;
        }
    }
}
