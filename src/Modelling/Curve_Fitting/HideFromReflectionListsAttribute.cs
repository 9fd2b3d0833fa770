/*
 * An attribute for properties that carries one read-only Hidden flag, which stays true unless the
 * constructor taking a flag sets it otherwise.
 */
using System;

namespace cylerel.Modelling.Curve_Fitting
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class HideFromReflectionListsAttribute : Attribute
    {
        private bool m_bHidden = true;

        public HideFromReflectionListsAttribute()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first, then overwrites the default flag.
        /// </summary>
        public HideFromReflectionListsAttribute(bool Hidden)
            : this()
        {
            m_bHidden = Hidden;
        }

        public bool Hidden
        {
            get { return m_bHidden; }
        }
    }
}
