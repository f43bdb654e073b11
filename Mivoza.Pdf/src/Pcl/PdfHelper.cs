using System;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfHelper
	{
		private PdfHelper ()	{}

		/// <summary>
		/// Searches data for pattern starting at startIndex and returns the index of the first
		/// match, or -1. The shift table is built for each call, so repeated searches with one
		/// pattern rebuild it every time.
		/// </summary>
		internal static int IndexOf ( byte[] data, int startIndex, byte[] pattern )
		{
			// On the first pass, create the offset table. The offset table contains byte
			// values of how far from the right the pattern can be moved for each corresponding
			// byte value in the text.
			int i = 0;
			// Bytes that are not in the pattern keep 0 in the table. When a later occurrence of a
			// byte writes its entry, it overwrites the earlier one, so the rightmost occurrence
			// decides the distance.
			byte[] table = new byte[ 256 ];
			for( i=0; i<pattern.Length; i++ )
			{
				table[ pattern[i] ] = (byte)(pattern.Length - i -1);
			}

			// Begin search at the initial start offset.
			i = startIndex;
			while( i <= (data.Length - pattern.Length) )
			{
				// Compare the pattern against the corresponding portion of the search
				// text, testing characters from right to left.
				int j = pattern.Length - 1;
				// The loop stops at the first mismatch from the right. After it, j is the
				// mismatching position, or -1 when every byte matched.
				for( ; j >= 0 && pattern[j] == data[i+j]; j-- ) {}

				// If j is negative, the complete pattern was matched and the index i
				// is returned. Otherwise the offset is incremented by the shift computed
				// from the offset table, or by a single byte if that shift is not positive.
				if( j < 0 )
					return i;
				else
					i += Math.Max( table[data[i+j]] - pattern.Length + 1 + j, 1 );
			}

			return -1;
		}
        /// <summary>
        /// Compares length bytes from both offsets. A length of 0 gives true. The caller must keep
        /// both ranges inside their arrays.
        /// </summary>
        internal static bool Matches(byte[] data, int dataOffset, byte[] pattern, int patternOffset, int length)
        {
			bool found = true;
			for( int j=0; j<length; j++ )
			{
				// Compare the pattern against the corresponding portion of the search
				// text, testing characters from left to right.
				if( data[ dataOffset+j] != pattern[patternOffset+j] )
				{
					found = false;
					break;
				}
			}
			return found;
        }
		
        internal static bool IsWhiteSpace(int value)
		{
		    switch (value)
		    {
		        case 0X00: // null
		        case 0X09: // tab
		        case 0X0A: // line feed
		        case 0X0C: // form feed
		        case 0X0D: // carriage return
		        case 0X20: // space
			        return true;
		    }

			return false;
		}

        internal static bool IsDelimiter(int value)
		{
			switch( value )
			{
				case 0X28: // opening bracket "("
				case 0X29: // eclosing backet ")"
				case 0X3C: // less-than sign "<"
				case 0X3E: // greater-than sign
				case 0X5B: // left square bracket
				case 0X5D: // right square bracket
				case 0X7B: // left curly bracket
				case 0X7D: // right curly bracket
				case 0X2F: // forward slash
					return true;
			}

			return false;
		}

        internal static string EscapeName(string name)
		{
            return EscapeName(name, false);
        }

        internal static string EscapeName(string name, bool startsWithSlash)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(startsWithSlash ? "/" : "");

            // With startsWithSlash, the leading character is taken to be the slash and is copied
            // without escaping, so only the rest of the name is escaped.
            for (int i = startsWithSlash ? 1 : 0; i < name.Length; i++)
            {
                if ((IsDelimiter(name[i]))
                    || (IsWhiteSpace(name[i]))
                    || (name[i] > 127)
                    || (name[i] == '#') // escape sequence starter
                    || (name[i] == '%')) // invalid symbol in PDF name object
                {
                    // The (byte) cast keeps only the low 8 bits of the char. For example, 'é'
                    // (U+00E9) becomes "#E9", and '#' becomes "#23".
                    stringBuilder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "#{0:X2}",
                        (byte)name[i]);
                }
                else
                {
                    stringBuilder.Append(name[i]);
                }
            }

            return stringBuilder.ToString();
        }
		

		/// <summary>
		/// A null name gives an empty string. Each '#' must be followed by two hex digits, because
		/// Substring and int.Parse throw on a short or non-hex tail.
		/// </summary>
		internal static string UnescapeName ( string name )
		{
			if( name == null )
				return "";

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			
			for( int i=0; i<name.Length; i++)
			{
				if( (name[i] == '#' ) )
				{
				    string hexString = name.Substring(i + 1, 2);

                    int charValue = int.Parse(hexString, System.Globalization.NumberStyles.AllowHexSpecifier
                                                         | System.Globalization.NumberStyles.AllowLeadingWhite
                                                         | System.Globalization.NumberStyles.AllowTrailingWhite);

                    stringBuilder.Append((char) charValue);

					// Skips the two hex digits just consumed, so the loop continues after the
					// escape sequence.
					i += 2;
				}
				else
				{
					stringBuilder.Append ( name[i] );
				}				
			}				

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Writes the first 32 bytes one at a time. After that, it copies the already filled prefix
		/// forward in doubling blocks (32, 64, 128 …), so the number of copy calls grows with the
		/// log of the buffer length.
		/// </summary>
		internal static void Fill(byte[] buffer, byte value)
		{
			int startIndex = 32;
			int offset = 0;
			int end = System.Math.Min(startIndex, buffer.Length);

			// Fill up the first chunk
			while (offset < end) 
				buffer[offset++] = value;

			// Now copy entire chunks
			end = buffer.Length;
			while (offset < end) 
			{
				// The source range always begins at 0 and is no longer than the filled prefix. For
				// example, with 100 bytes the copies are 32 bytes at 32 and 36 bytes at 64.
				System.Buffer.BlockCopy(buffer, 0, buffer, offset, System.Math.Min(startIndex, end - offset));
				offset += startIndex;
				startIndex *= 2;
			}
		}

		/// <summary>
		/// The bytes come from the platform's cryptographic random number generator.
		/// </summary>
		internal static byte[] GenerateRandomBytes ( int length )
		{
			byte[] buf = new byte[length];

			System.Security.Cryptography.RandomNumberGenerator rand =
				System.Security.Cryptography.RandomNumberGenerator.Create();
			
			rand.GetBytes ( buf );
			
			return buf;
		}
	}
}
