/*
 * One XFDF field: a name, a single value or an array of values, and child fields. The parser fills
 * Values when there are several value elements and Value otherwise; after flattening, Name is the
 * full dotted name.
 */
namespace Mivoza.Pdf.Pcl;

internal class XfdfField
{
    private string name;

    private string fieldValue;

    private string[] fieldValues;

    private XfdfFieldCollection kids;

    internal XfdfField(string name, string fieldValue, string[] fieldValues)
    {
        this.name = name;
        this.fieldValue = fieldValue;
        this.fieldValues = fieldValues;
    }

    internal string Name
    {
        get => name;
        set => name = value;
    }

    internal string Value
    {
        get => fieldValue;
        set => fieldValue = value;
    }

    internal string[] Values
    {
        get => fieldValues;
        set => fieldValues = value;
    }

    internal XfdfFieldCollection Kids
    {
        get => kids;
        set => kids = value;
    }
}
