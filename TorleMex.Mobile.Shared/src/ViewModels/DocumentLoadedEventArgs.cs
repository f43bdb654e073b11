/*
 * Event data carrying a single file path, which can be set through the constructor or assigned
 * later.
 */
#region

using System;

#endregion

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class DocumentLoadedEventArgs : EventArgs
    {
        public DocumentLoadedEventArgs()
        {
        }

        public DocumentLoadedEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; set; }
    }
}
