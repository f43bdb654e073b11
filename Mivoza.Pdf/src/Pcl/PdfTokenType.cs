/*
 * Names the kinds of token, keyword and delimiter that PDF input is classed as; Number shares the
 * value 0 with Integer, so the two compare equal.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The values are contiguous from 0 to 23 in declaration order.
    /// </summary>
    internal enum PdfTokenType : int
    {
        /// <summary>
        /// Number aliases this value, so one switch cannot have case labels for both.
        /// </summary>
        Integer = 0,
        Real = 1,
        Reference = 2,
        True = 3,
        False = 4,
        Trailer = 5,
        Obj = 6,
        EndObj = 7,
        Null = 8,
        Stream = 9,
        EndStream = 10,
        StartXref = 11,
        Xref = 12,
        OtherKeyword = 13,
        EndOfFile = 14,
        Invalid = 15,
        DictionaryStart = 16,
        DictionaryEnd = 17,
        ArrayStart = 18,
        ArrayEnd = 19,
        ProcedureStart = 20,
        ProcedureEnd = 21,
        Name = 22,
        String = 23,

        // Token kinds.
        Number = Integer,
    }
}
