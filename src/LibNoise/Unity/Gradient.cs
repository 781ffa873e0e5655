/*
 * Maps a position, normally in -1..+1, to a colour by linear interpolation between sorted colour
 * stops. Stops live in a list of position–colour pairs; the indexer getter finds the two stops
 * around a position and blends them, and the setter inserts or replaces a stop and re-sorts.
 * Static presets are built once in the static constructor, and IsInverted flips the blend
 * direction inside each segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LibNoise.Unity
{
    /// <summary>
    /// The gradient class. Used to make a preview.
    /// </summary>
    public struct Gradient
    {
        /// <summary>
        /// Stops sorted ascending by position; the getter's scan depends on this order. Null in a
        /// default-constructed struct, so such a value throws on use.
        /// </summary>
        List<KeyValuePair<double, Color>> m_data;

        bool m_inverted;

        /// <summary>
        /// Copies of a struct share its list reference, so setting a stop or calling Clear on a
        /// value from a preset property changes that preset for every later caller.
        /// </summary>
        private static Gradient _empty;
        private static Gradient _terrain;
        private static Gradient _grayscale;

        static Gradient()
        {
            _terrain.m_data = new List<KeyValuePair<double, Color>>();
            _terrain.m_data.Add(new KeyValuePair<double, Color>(-1.0, new Color32(0, 0, 128, 255)));
            _terrain.m_data.Add(new KeyValuePair<double, Color>(-0.2, new Color32(32, 64, 128, 255)));
            _terrain.m_data.Add(new KeyValuePair<double, Color>(-0.04, new Color32(64, 96, 192, 255)));
            _terrain.m_data.Add(new KeyValuePair<double, Color>(-0.02, new Color32(192, 192, 128, 255)));
            _terrain.m_data.Add(new KeyValuePair<double, Color>(0.0, new Color32(0, 192, 0, 255)));
            _terrain.m_data.Add(new KeyValuePair<double, Color>(0.25, new Color32(192, 192, 0, 255)));
            _terrain.m_data.Add(new KeyValuePair<double, Color>(0.5, new Color32(160, 96, 64, 255)));
            _terrain.m_data.Add(new KeyValuePair<double, Color>(0.75, new Color32(128, 255, 255, 255)));
            _terrain.m_data.Add(new KeyValuePair<double, Color>(1.0, new Color32(255, 255, 255, 255)));
            _terrain.m_inverted = false;

            _grayscale.m_data = new List<KeyValuePair<double, Color>>();
            _grayscale.m_data.Add(new KeyValuePair<double, Color>(-1.0, Color.black));
            _grayscale.m_data.Add(new KeyValuePair<double, Color>(+1.0, Color.white));
            _grayscale.m_inverted = false;

            _empty.m_data = new List<KeyValuePair<double, Color>>();
            _empty.m_data.Add(new KeyValuePair<double, Color>(-1.0, Color.clear));
            _empty.m_data.Add(new KeyValuePair<double, Color>(+1.0, Color.clear));
            _empty.m_inverted = false;
        }

        /// <summary>
        /// Both ends of -1..+1 hold the same colour, so every position returns it.
        /// </summary>
        public Gradient (Color color)
        {
            m_data = new List<KeyValuePair<double, Color>>();
            m_data.Add ( new KeyValuePair<double, Color> (-1.0, color));
            m_data.Add (new KeyValuePair<double, Color> (+1.0, color));
            m_inverted = false;
        }

        public Gradient (Color start, Color end)
        {
            m_data = new List<KeyValuePair<double, Color>>();
            m_data.Add ( new KeyValuePair<double, Color> (-1.0, start));
            m_data.Add (new KeyValuePair<double, Color> (+1.0, end));
            m_inverted = false;
        }

        public Color this [double position]
        {
            get 
            {
                int index = 0;

                // Stops at the first stop strictly above position; a position equal to a key moves
                // past it, making that stop the left end with weight 0.
                for (index=0; index < m_data.Count; index++) 
                {
                    if(position < m_data[index].Key)
                    {
                        break;
                    }
                }

                // Clamping covers the ends: below the first stop both indices are 0, past the last
                // both are Count-1, and that colour is returned unblended. Example with Terrain at
                // 0.1: the scan stops at 0.25 (index 5), i1 = 4 at 0.0, x = 0.1 / 0.25 = 0.4, so
                // the result is 40% of the way from stop 4's colour to stop 5's.
                int i1 = Mathf.Clamp(index-1, 0, m_data.Count-1);
                int i2 = Mathf.Clamp(index, 0, m_data.Count-1);

                if (i1 == i2)
                {
                    return m_data[i2].Value;
                }

                double p1 = m_data[i1].Key;
                double p2 = m_data[i2].Key;

                // normalize the position using i1 and i2
                double x =(position - p1)/(p2 - p1);

                // Mirrors the weight inside the segment only: x = 0.4 becomes 0.6, so each segment
                // runs backwards while segment order stays the same.
                if(m_inverted)
                {
                    x = 1-x;
                    double temp = p1;
                    p1 = p2;
                    p2 = temp;
                }

                return Color.Lerp(m_data[i1].Value, m_data[i2].Value, (float) x);
            }
            set
            {
                // Removes at most one stop with exactly this key, so assigning to an existing
                // position replaces its colour rather than adding a duplicate.
                for(int i = 0; i< m_data.Count; i++)
                {
                    if(m_data[i].Key == position)
                    {
                        m_data.RemoveAt(i);
                        break;
                    }
                }

                m_data.Add(new KeyValuePair<double, Color>(position, value));
                // Re-sorting after each append keeps the getter's scan valid whatever order stops
                // are set in.
                m_data.Sort(
                    (KeyValuePair<double, Color> lhs, KeyValuePair<double, Color> rhs)=>
                    {
                        return lhs.Key.CompareTo(rhs.Key);
                    });
            }
        }

        public bool IsInverted
        {
            get
            {
                return m_inverted;
            }
            set
            {
                m_inverted = value;
            }
        }

        public static Gradient Empty
        {
            get
            {
                return _empty;
            }
        }

        public static Gradient Grayscale
        {
            get
            {
                return _grayscale;
            }
        }

        public static Gradient Terrain
        {
            get
            {
                return _terrain;
            }
        }

        public void Clear()
        {
            m_data.Clear();
            // Two transparent stops at 0.0 and 1.0, a narrower span than the presets; clamping
            // makes every position read as clear.
            m_data.Add(new KeyValuePair<double, Color>(0.0, Color.clear));
            m_data.Add(new KeyValuePair<double, Color>(1.0, Color.clear));
        }
    }
}
