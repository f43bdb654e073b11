/*
 * Attribute that takes one string argument, which its constructor does not store.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        {
        }
    }
}
