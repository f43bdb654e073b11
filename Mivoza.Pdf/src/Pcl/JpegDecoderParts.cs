namespace Mivoza.Pdf.Pcl
{
    internal class JpegComponent
    {
        internal int activeValues;
        
        internal int lastUri;
        
        internal int activeGenerator;
        
        internal int nameCollection;
        
        internal int activePath;
    }
    
    internal class JpegScan
    {
        internal int lastUri;
        
        internal int activePath;
        
        internal int optionsDisposed;
        
        internal int nextMessage;
        
        internal int rootOutput;
        
        internal bool[] activeValues = new bool[4];
        
        internal int[] activeGenerator = new int[4];
        
        internal int[] nameCollection = new int[4];
    }
    
    internal class JpegHuffmanTable
    {
        internal int[] activeValues = new int[17];
        
        internal short[] lastUri = new short[17];
        
        internal short[] activeGenerator = new short[17];
        
        internal int[] nameCollection = new int[256];
    }
}
