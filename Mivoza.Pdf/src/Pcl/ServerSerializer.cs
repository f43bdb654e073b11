/*
 * Extends QueueConverter with two int properties and two methods of identical signature that
 * return a DirectorySet.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    internal interface ServerSerializer : QueueConverter
    {
        int SelectMenuItem { get; }
        int RebuildDirectory { get; }
        /// <summary>
        /// Has the same signature as QueueConverter.OpenPage, so it hides that member, and one
        /// public implementing method satisfies both.
        /// </summary>
        PartitionContext OpenPage(int activeValues, int lastUri);
        DirectorySet BatchBuildResource(int activeValues, int lastUri, int activeGenerator, PartitionContext nameCollection, DirectorySet activePath);
        DirectorySet ListProcess(int activeValues, int lastUri, int activeGenerator, PartitionContext nameCollection, DirectorySet activePath);
    }
}
