namespace cylerel.DSP
{
    /// <summary>
    /// The direction of the transform 
    /// </summary>
    public enum TransformDirection
    {
        /// <summary>
        /// Forward Fourier transform
        /// </summary>
        Forward = 1,
        /// <summary>
        /// Inverse Fourier transform
        /// </summary>
        Backwards = -1
    }



}
