/*
 * Abstract base for noise modules that produce a value at a 3-D point from zero or more source
 * modules. Subclasses fix their source count through the constructor, wire sources through the
 * indexer and implement GetValue(x, y, z), which the Vector3 overloads forward to. Dispose tears
 * down the source graph recursively.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace LibNoise.Unity
{
    public abstract class ModuleBase : IDisposable
    {
        /// <summary>
        /// One slot per source; stays null when the module takes none.
        /// </summary>
        protected ModuleBase[] m_modules = null;

        [NonSerialized]
        [XmlIgnore]
        private bool m_disposed = false;

        protected ModuleBase(int count)
        {
            if(count > 0)
            {
                m_modules = new ModuleBase[count];
            }
        }

        /// <summary>
        /// Get rejects an out-of-range index and an unset slot, set rejects null. The Debug.Assert
        /// calls run only in DEBUG builds, and with no sources the array is null, so either
        /// accessor then throws on reading Length.
        /// </summary>
        public virtual ModuleBase this[int index]
        {
            get
            {
                Debug.Assert(m_modules != null);
                Debug.Assert(m_modules.Length != 0);

                if (index < 0 || index >= m_modules.Length)
                {
                    throw new System.ArgumentOutOfRangeException();
                }
                if (m_modules[index] == null)
                {
                    throw new System.ArgumentNullException();
                }

                return m_modules[index];
            }

            set
            {
                Debug.Assert(m_modules.Length != 0);
                if (index < 0 || index >= m_modules.Length)
                {
                    throw new System.ArgumentOutOfRangeException();
                }
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }

                m_modules[index] = value;
            }
        }

        public abstract double GetValue(double x, double y, double z);

        public int SourceModuleCount
        {
            get
            {
                return m_modules == null ? 0 : m_modules.Length;
            }
        }

        public double GetValue(Vector3 coordinate)
        {
            return GetValue(coordinate.x, coordinate.y, coordinate.z);
        }

        public double GetValue (ref Vector3 coordinate)
        {
            return GetValue(coordinate.x, coordinate.y, coordinate.z);
        }

        public bool IsDisposed
        {
            get
            {
                return m_disposed;
            }
        }

        /// <summary>
        /// Disposing runs only while m_disposed is false, and its return value becomes the flag, so
        /// an override returning false lets a later Dispose retry.
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = Disposing();
            }

            GC.SuppressFinalize(this);
        }

        protected virtual bool Disposing()
        {
            if (m_modules != null)
            {
                for (int i = 0; i < m_modules.Length; ++i)
                {
                    // Disposes each source too; a source's own flag stops repeated work if it is
                    // shared by two parents.
                    m_modules[i]?.Dispose();
                    m_modules[i] = null;
                }

                m_modules = null;
            }

            return true;
        }
    }
}
