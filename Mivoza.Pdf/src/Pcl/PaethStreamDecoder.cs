using System;
using System.IO;
namespace Mivoza.Pdf.Pcl {
    internal class PaethStreamDecoder {
        private PaethPredictorDecoder paethDecoder;

        /// <summary>
        /// With differences present they are fed through Decode once, priming the encoder state
        /// before real data arrives.
        /// </summary>
        public PaethStreamDecoder (bool hasDifferences, byte[] data, byte[] differences) {
            this.paethDecoder = new PaethPredictorDecoder ();
            this.paethDecoder.Start (hasDifferences, differences, data);

            if (hasDifferences) {
            this.Decode (differences, 0, differences.Length);
            }
        }

        internal byte[] Decode (byte[] data) {
            return this.Decode (data, 0, data.Length);
        }

        /// <summary>
        /// Result stays null when the encoder reports no output for this count, and that null is
        /// still passed on and returned.
        /// </summary>
        internal byte[] Decode (byte[] data, int index, int count) {
            int length = this.paethDecoder.GetOutputLength (count);

            byte[] result = null;

            if (length > 0) {
                result = new byte[length];
            }
            else {
                length = 0;
            }

            this.paethDecoder.Decode (data, index, count, result, 0);

            return result;
        }

        /// <summary>
        /// Allocates the size reported by GetFinalOutputLength(0), then trims to the byte count actually
        /// written.
        /// </summary>
        internal byte[] DecodeFinal () {
            int length = paethDecoder.GetFinalOutputLength (0);
            byte[] encodedData = new byte[length];

            int dataLength = 0;
            dataLength = paethDecoder.Finish (encodedData, 0);

            if (dataLength != encodedData.Length) {
                byte[] resultData = new byte[dataLength];

                Array.Copy (encodedData, 0, resultData, 0, dataLength);

                return resultData;
            }

            return encodedData;
        }

        /// <summary>
        /// Output is the processed input followed by the final bytes from DecodeFinal; any
        /// exception from DecodeFinal is passed on to the caller.
        /// </summary>
        internal byte[] DecodeAll (byte[] data) {
            using (MemoryStream resultStream = new MemoryStream ()) {
                byte[] differences = this.Decode (data, 0, data.Length);

                if (differences != null && differences.Length > 0) {
                    resultStream.Write (differences, 0, differences.Length);
                }

                try {
                    byte[] encodedData = this.DecodeFinal ();

                    resultStream.Write (encodedData, 0, encodedData.Length);
                }
                catch { throw; }

                return resultStream.ToArray ();
            }
        }
    }
}
