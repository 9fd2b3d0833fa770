using System;

namespace cylerel
{
    /// <summary>
    /// Represents a segment in a signal by the start and end offset, its label and data corresponding to it.
    /// </summary>
    /// <typeparam name="T">Type of the data attached to this segment.</typeparam>
    public class Segment<T>
    {
        #region Public variables

        /// <summary>
        /// Label that sets the context of the segment.
        /// </summary>
        private string m_label;

        /// <summary>
        /// Start offset of the segment.
        /// </summary>
        private uint m_startOffset;

        /// <summary>
        /// End offset of the segment.
        /// </summary>
        private uint m_endOffset;

        /// <summary>
        /// Data member, user defined.
        /// </summary>
        private T m_data;

        #endregion
        #region Public properties

        /// <summary>
        /// Gets or sets the segment label.
        /// </summary>
        public string Label
        {
            get
            {
                return m_label;
            }

            set
            {
                m_label = value;
            }
        }

        /// <summary>
        /// Gets/sets the start offset of the segment.
        /// </summary>
        public uint StartOffset
        {
            get
            {
                return m_startOffset;
            }

            set
            {
                m_startOffset = value;
            }
        }

        /// <summary>
        /// Gets/sets the end offset of the segment.
        /// </summary>
        public uint EndOffset
        {
            get
            {
                return m_endOffset;
            }

            set
            {
                m_endOffset = value;
            }
        }

        /// <summary>
        /// Gets/sets the data connected to this segment.
        /// </summary>
        public T Data
        {
            get
            {
                return m_data;
            }

            set
            {
                m_data = value;
            }
        }

        #endregion
        #region Public methods
        /// <summary>
        /// Initalizes the members with supplied values.
        /// </summary>
        /// <param name="label">Label of this segment.</param>
        /// <param name="startOffset">Start offset of this segment.</param>
        /// <param name="endOffset">End offset of this segment.</param>
        /// <param name="data">Data assigned to this segment.</param>
        public Segment(string label, uint startOffset, uint endOffset, T data)
        {
            // Values are stored as given, with no check that startOffset <= endOffset. Offsets are
            // uint, so they cannot be negative. When T is a reference type, the segment holds the
            // same instance the caller passed rather than a copy.
            m_label = label;
            m_startOffset = startOffset;
            m_endOffset = endOffset;
            m_data = data;
        }
        #endregion
    }
}
