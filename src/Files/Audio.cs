namespace cylerel.Files
{
    /// <summary>
    /// Result of various file operations.
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// Success is the last member, so default(Result) is FileDoesNotExist; test for Success by
        /// name, never by zero.
        /// </summary>
        FileDoesNotExist,
        CanNotOpenFile,
        CanNotCreateFile,
        WrongFileType,
        UnsupportedFormat,
        HeaderNotRead,
        CanNotReadData,
        NoData,
        /// <summary>
        /// Every member before this one is a failure, so callers of the ISoundFile methods should
        /// treat anything other than Success as an error.
        /// </summary>
        Success
    }

    /// <summary>
    /// Provide public methods to work with signal data files.
    /// </summary>
    public interface ISoundFile
    {

        /// <summary>
        /// Gets a sound file name.
        /// </summary>
        /// <returns>Sound file name</returns>
        string GetFileName();

        /// <summary>
        /// Gets the sound file format description.
        /// </summary>
        /// <returns>Sound file type description</returns>
        string GetFormatDescription();
        /// <summary>
        /// Reads entire sound file.
        /// </summary>
        /// <returns>Success if file has been read. Failure otherwise.</returns>
        Result ReadAll();
        /// <summary>
        /// Reads sound file header.
        /// </summary>
        /// <returns>Success if file header has been read. Failure otherwise.</returns>
        Result ReadHeader();
        /// <summary>
        /// Reads sound file data.
        /// </summary>
        /// <returns>Success if file data has been read. Failure otherwise.</returns>
        Result ReadData();
        /// <summary>
        /// Writes sound file.
        /// </summary>
        /// <param name="fileName">Sound file name</param>
        /// <param name="bitDepth">Bit depth of sound data.</param>
        /// <returns>Success if sound file has been written. Failure otherwise.</returns>
        Result Write(string fileName, ushort bitDepth);
    }
}
