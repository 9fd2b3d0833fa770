namespace cylerel.DSP
{
   /// <summary>
   /// Provides methods to calculate distance between two values.
   /// </summary>
   public interface IDistance
    {
        /// <summary>
        /// Creates a calculator that caluculates a distance between the values. 
        /// </summary>
        /// <param name="a">Value 1.</param>
        /// <param name="b">Value 2.</param>
        /// <returns>The distance between the given values.</returns>
        float Calculate(float a, float b);
    }

   /// <summary>
   /// Provides method to calculate distance beteen two coordinates.
   /// </summary>
    public interface IDistance2D
    {
        /// <summary>
        /// Creates a calculator that caluculates a distance between the two coordinates. 
        /// </summary>
        /// <param name="x1">X coordinate of first value.</param>
        /// <param name="y1">Y coordinate of first value.</param>
        /// <param name="x2">X coordinate of second value.</param>
        /// <param name="y2">Y coordinate of second value.</param>
        /// <returns>The distance between the given values.</returns>
        float Calculate(float x1, float y1, float x2, float y2);
    }

    /// <summary>
    /// Provides method to calculate spectral distance beteen two spectrums.
    /// </summary>
    public interface ISpectralDistance
    {
        /// <summary>
        /// Calculates a distance between the given spectra.
        /// </summary>
        /// <param name="spectrum1">Spectrum 1</param>
        /// <param name="spectrum2">Spectrum 2</param>
        /// <returns>A similarity between the given spectrums.</returns>
        float Calculate(Spectrum spectrum1, Spectrum spectrum2);
    }

}
