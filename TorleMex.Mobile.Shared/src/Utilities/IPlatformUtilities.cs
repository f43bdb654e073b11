using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Shared.Utilities
{
    /// <summary>
    /// Defines the common methods to be used by platform-specific modules.
    /// </summary>
    public interface IPlatformUtilities
    {
        /// <summary>
        /// Gets called when [background short running operation].
        /// </summary>
        System.Threading.Tasks.Task<bool> BackgroundSleepOperation();

        /// <summary>
        /// Gets the file path to where the file should be saved to.
        /// </summary>
        string GetDatabasePath();

        /// <summary>
        /// Gets the platform the trial is running on.
        /// </summary>
        PlatformType PlatformType { get; }

        /// <summary>
        /// Deletes the specified file at the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        void Delete(string path);

        /// <summary>
        /// Gets all the files in the specified directory path with the extension provided.
        /// </summary>
        /// <param name="path">The path to look in.</param>
        /// <param name="searchPattern">The search extension pattern for the files to retrieve.</param>
        /// <returns>Returns a secuence of file paths.</returns>
        string[] GetFiles(string path, string searchPattern);

        /// <summary>
        /// Saves the specified file in a private data area.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="data">The data.</param>
        /// <returns>
        /// Returns the path the file has been saved to.
        /// </returns>
        string SaveFile(string filePath, byte[] data);

        /// <summary>
        /// Gets the current version number of the currently executing app.
        /// </summary>
        /// <returns>The version number of the currently executing app.</returns>
        string GetVersion();

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        ///   <c>true</c> if the specified file exists; otherwise, <c>false</c>.
        /// </returns>
        bool DoesFileExist(string filePath);

        /// <summary>
        /// Reads all the file contents of the specified file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>a byte array representing the files contents.</returns>
        byte[] ReadFile(string file);

        /// <summary>
        /// Gets the name value pairs.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>Returns the and IEnumerable list of key value pairs.</returns>
        List<KeyValuePair<string, string>> ObjectToValuePairs<T>(T obj);

        /// <summary>
        /// Shows the PDF in the platform specific PDF reader.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileNameOnly">The file name only.</param>
        /// <returns>The thumnail PDF document.</returns>
        string ShowPDF(object context, string fileName, string fileNameOnly);

        /// <summary>
        /// Sends the PDF.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="privateFilePath">The private file path.</param>
        /// <returns>The thumnail PDF document.</returns>
        string SendPDF(object context, string fileName, string privateFilePath);

        /// <summary>
        /// Works like SendPDF, but takes any file rather than only a PDF. The context is typed as
        /// object so this shared library needs no platform type; each platform implementation casts
        /// it to its own context. The file is named by both its display name and its path in the
        /// private data area, as SaveFile returns it. The returned string has no meaning defined by
        /// the shared code, so callers should treat it only as the implementation documents it.
        /// </summary>
        string SendFile(object context, string fileName, string privateFilePath);

        /// <summary>
        /// Converts a byte array representing a bitmap into a byte array in PNG format
        /// </summary>
        /// <param name="bmpData">Array of data to be converted into a PNG byte array</param>
        /// <returns>PNG byte array (null if conversion failed)</returns>
        byte[] BmpToPng(byte[] bmpData);
    }
}
