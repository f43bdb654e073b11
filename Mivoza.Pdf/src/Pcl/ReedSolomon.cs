/*
 * Computes Reed-Solomon error-correction codewords over a Galois field of fieldSize elements built
 * from the caller's primitive polynomial. Each ComputeEcc call rebuilds the exp and log tables,
 * multiplies out the generator polynomial (x + exp[1])…(x + exp[eccCount]) and divides the data by
 * it in a shift register. The byte and short overloads run the same steps; the short one holds
 * symbols that do not fit in a byte.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class ReedSolomon
    {
        protected ReedSolomon()
        {
        }

        /// <summary>
        /// Multiplies by adding logarithms modulo fieldSize - 1; zero is handled first since it has
        /// no logarithm. With fieldSize 8 and primitive 11, 3 × 5 gives log[3] + log[5] = 3 + 6 =
        /// 9, 9 mod 7 = 2 and exp[2] = 4.
        /// </summary>
        private static int Multiply(int x, int y, int[] log, int[] exp, int fieldSize)
        {
            if (x == 0 || y == 0)
            {
                return 0;
            }

            return exp[(log[x] + log[y]) % (fieldSize - 1)];
        }
        public static byte[] ComputeEcc(byte[] data, int eccCount, int fieldSize, int primitive)
        {
            return ComputeEcc(data, data.Length, eccCount, fieldSize, primitive);
        }
        public static byte[] ComputeEcc(byte[] data, int length, int eccCount, int fieldSize, int primitive)
        {
            int i, j, feedback;
            int[] log = new int[fieldSize];
            int[] exp = new int[fieldSize];
            // Multiply never reads log[0]. For a primitive polynomial exp[fieldSize - 1] wraps
            // back to 1, so log[1] ends as fieldSize - 1, which the modulo in Multiply treats like
            // 0.
            log[0] = 1 - fieldSize;
            exp[0] = 1;

            for (i = 1; i < fieldSize; i++)
            {
                // Doubling multiplies by x; a value reaching fieldSize is reduced by XOR with the
                // primitive. In GF(8) with 11, 4 doubles to 8 and 8 ^ 11 = 3.
                exp[i] = exp[i - 1] << 1;
                if (exp[i] >= fieldSize)
                {
                    exp[i] = exp[i] ^ primitive;
                }
                log[exp[i]] = i;
            }

            int[] generator = new int[eccCount + 1];
            generator[0] = 1;

            for (i = 1; i <= eccCount; i++)
            {
                generator[i] = 0;
            }
            // Multiplies the polynomial by (x + exp[i]) in place, with index equal to degree. j
            // walks downward so generator[j - 1] still holds its old value when read. Afterwards
            // generator[eccCount] is 1.
            for (i = 1; i <= eccCount; i++)
            {
                generator[i] = generator[i - 1];

                for (j = i - 1; j >= 1; j--)
                {
                    generator[j] = generator[j - 1] ^ Multiply(generator[j], exp[i], log, exp, fieldSize);
                }

                generator[0] = Multiply(generator[0], exp[i], log, exp, fieldSize);
            }

            // One slot more than eccCount so remainder[j + 1] can be read for the last j. That
            // slot is never written and stays 0, so the first eccCount entries are the codewords,
            // highest degree first.
            byte[] remainder = new byte[eccCount + 1];
            for (i = 0; i < length; i++)
            {
                // Only the first length values are encoded. Each data value and each feedback must
                // be below fieldSize, because Multiply uses them to index log.
                feedback = remainder[0] ^ data[i];

                for (j = 0; j < eccCount; j++)
                {
                    remainder[j] = (byte)(remainder[j + 1] ^ Multiply(feedback, generator[eccCount - j - 1], log, exp, fieldSize));
                }
            }

            return remainder;
        }
        public static short[] ComputeEcc(short[] data, int length, int eccCount, int fieldSize, int primitive)
        {
            int i, j, feedback;
            int[] log = new int[fieldSize];
            int[] exp = new int[fieldSize];
            log[0] = 1 - fieldSize;
            exp[0] = 1;

            for (i = 1; i < fieldSize; i++)
            {
                exp[i] = exp[i - 1] << 1;
                if (exp[i] >= fieldSize)
                {
                    exp[i] = exp[i] ^ primitive;
                }
                log[exp[i]] = i;
            }

            int[] generator = new int[eccCount + 1];
            generator[0] = 1;

            for (i = 1; i <= eccCount; i++)
            {
                generator[i] = 0;
            }
            for (i = 1; i <= eccCount; i++)
            {
                generator[i] = generator[i - 1];

                for (j = i - 1; j >= 1; j--)
                {
                    generator[j] = generator[j - 1] ^ Multiply(generator[j], exp[i], log, exp, fieldSize);
                }

                generator[0] = Multiply(generator[0], exp[i], log, exp, fieldSize);
            }

            short[] remainder = new short[eccCount + 1];
            for (i = 0; i < length; i++)
            {
                feedback = remainder[0] ^ data[i];

                for (j = 0; j < eccCount; j++)
                {
                    remainder[j] = (short)(remainder[j + 1] ^ Multiply(feedback, generator[eccCount - j - 1], log, exp, fieldSize));
                }
            }

            return remainder;
        }
    }
}
