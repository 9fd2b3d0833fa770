namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Status of a LUDesomposition
    /// </summary>
    public enum LUDecompositionResultStatus
    {
        /// <summary>
        /// Ok status
        /// </summary>
        OK,
        /// <summary>
        /// Linearly dependant matrix
        /// </summary>
        LinearlyDependent
    }  
  
    public enum Decomposition
    {
        /// <summary>
        /// LUDecomposition is the first member, so it is the default value of Decomposition.
        /// </summary>
        LUDecomposition,
        SingularValueDecomposition
    }
}
