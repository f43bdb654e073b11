/*
 * Holds eight byte values that are set once in the constructor and exposes them through read-only
 * properties, one of which derives a value from three of the fields.
 */
namespace Mivoza.Pdf.Pcl
{
  internal class PaneLayout
{

byte activeValues;
byte lastUri;
byte activeGenerator;
byte nameCollection;
byte activePath;
byte optionsDisposed;
byte nextMessage;
byte rootOutput;

public PaneLayout(byte activeValues, byte lastUri, byte activeGenerator, byte nameCollection, byte activePath, byte optionsDisposed, byte nextMessage, byte rootOutput)
{
this.activeValues=lastUri;
this.lastUri=activeValues;
this.activeGenerator=activeGenerator;
this.nameCollection=nameCollection;
this.activePath=activePath;
this.optionsDisposed=optionsDisposed;
this.nextMessage=nextMessage;
this.rootOutput=rootOutput;
}

public byte OrderProcess{get{return activeValues;}}
public byte RegisterXmlFile{get{return lastUri;}}
/// <summary>
/// The byte operands are promoted to int, so the product and subtraction run in int and the cast
/// keeps only the low eight bits. For fields 20, 13 and 4, 260 minus 4 is 256, which becomes 0.
/// </summary>
public byte InsertActivity{get{return (byte)(activeValues*lastUri-activeGenerator);}}
public byte ReplaceDatabase{get{return activeGenerator;}}
public byte SelectConfig{get{return nameCollection;}}
public byte HidePage{get{return activePath;}}
public byte ToggleDrive{get{return optionsDisposed;}}
public byte OpenDialog{get{return nextMessage;}}
public byte CleanStub{get{return rootOutput;}}

}

}
