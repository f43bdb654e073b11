/*
 * Object that holds an object number and is written under one within a save context.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    internal interface IIndirectObject
    {
        long Number { get; set; }

        long AssignObjectNumber(object saveContext, long objectNumber);

        void Write(object saveContext, long objectNumber);
    }
}
