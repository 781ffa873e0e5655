// Stand-in for LibNoise's Billow generator: octaves of gradient noise folded by their absolute
// value into billows; each octave scales the frequency by the lacunarity and the amplitude by the
// persistence.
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
            double value = 0, amplitude = 1;
            x *= Frequency; y *= Frequency; z *= Frequency;
            for (int o = 0; o < OctaveCount; o++)
            {
                double signal = 2.0 * Math.Abs(Lattice.Gradient(x, y, z, Seed + o, Quality)) - 1.0;
                value += signal * amplitude;
                x *= Lacunarity; y *= Lacunarity; z *= Lacunarity;
                amplitude *= Persistence;
            }
            return value + 0.5;
        }
    }
}
