/*
 * Holds plain state for JPEG decoding: sampling and quantization settings for each component,
 * spectral and approximation settings for each scan with its table choices, and Huffman table
 * arrays. There is no logic here.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class JpegComponent
    {
        internal int id;
        
        internal int horizontalSampling;
        
        internal int verticalSampling;
        
        internal int quantTableIndex;
        
        internal int dcPredictor;
    }
    
    internal class JpegScan
    {
        internal int componentCount;
        
        internal int spectralStart;
        
        internal int spectralEnd;
        
        internal int approximationHigh;
        
        internal int approximationLow;
        
        /// <summary>
        /// Four slots, matching the JPEG limit of four components in one scan.
        /// </summary>
        internal bool[] inScan = new bool[4];
        
        internal int[] dcTableIndex = new int[4];
        
        internal int[] acTableIndex = new int[4];
    }
    
    internal class JpegHuffmanTable
    {
        /// <summary>
        /// Seventeen entries so that code lengths 1 to 16 can be used directly as indexes.
        /// </summary>
        internal int[] firstSymbol = new int[17];
        
        internal short[] firstCode = new short[17];
        
        internal short[] codeCount = new short[17];
        
        internal int[] symbols = new int[256];
    }
}
