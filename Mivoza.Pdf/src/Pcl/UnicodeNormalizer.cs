/*
 * Rewrites a string into a normalized Unicode form in three passes over one StringBuilder edited
 * in place. It decomposes each character, sorts combining marks by class, then recomposes adjacent
 * pairs from left to right. Hangul is handled by arithmetic on the jamo constants, and other
 * characters through lookup tables. Recomposition depends on the marks already being sorted.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
	internal class UnicodeNormalizer
	{

		private static readonly int VowelTrailingCount = 588;
		private const int SyllableBase = 44032;
		internal static string Normalize(string InputString)
		{
			System.Text.StringBuilder OutputString = new System.Text.StringBuilder();
			for (int I = 0; I < InputString.Length; I++)
			{
				char C = InputString[I];

				// Only code points below 55204 are real syllables; DecomposeSyllable returns any others
				// in this range unchanged.
				if (C >= SyllableBase && C <= 55215)
				{
					OutputString.Append(DecomposeSyllable(C));
				}
				else
				{
					// Pos indexes UnicodeDecompositions.Decompositions, and the stored string is
					// appended as is, without being decomposed again.
					int Pos = FindDecomposition(C);

					if (Pos == -1)
					{
						OutputString.Append(C);
					}
					else
					{
						OutputString.Append(UnicodeDecompositions.Decompositions[Pos]);
					}
				}
			}

			ReorderMarks(OutputString);

			// order holds the class of the character before I. last is the index of the latest
			// class-0 starter that later characters may combine with.
			int order = 0;
			int last = 0;
			for (int I = 0; I < OutputString.Length; I++)
			{
				int order1 = GetCombiningClass(OutputString[I]);
				if (I > 0)
				{
					// After sorting, an equal class means an earlier mark of that class blocks
					// this one from combining.
					if (order == 0 || order != order1)
					{
						char E = OutputString[last];
						char V = OutputString[I];
						int com = Compose(E, V);
						if (com != -1)
						{
							OutputString[last] = (char)com;
							OutputString.Remove(I, 1);
							I--;
							if (I == last)
							{
								order = 0;
							}
							else
							{
								order = GetCombiningClass(OutputString[I - 1]);
							}
							continue;
						}
					}
				}

				if (order1 == 0)
				{
					last = I;
				}

				order = order1;
			}

			return OutputString.ToString();
		}

		/// <summary>
		/// Reads VowelTrailingCount, which is set first only because static fields initialize in
		/// text order: 19 * 588 = 11172.
		/// </summary>
		private static readonly int SyllableCount = LeadingCount * VowelTrailingCount;
		private const int LeadingBase = 4352;
		private const int VowelBase = 4449;
		private const int TrailingBase = 4519;
		private const int LeadingCount = 19;
		private const int VowelCount = 21;
		private const int TrailingCount = 28;
		/// <summary>
		/// Binary search over pairs of character and decomposition index, which must be sorted by
		/// character. To is exclusive. When Mid equals From without a match, no pair is left, and
		/// the method returns -1.
		/// </summary>
		private static int FindDecomposition(char InputByte)
		{
			int From = 0;
			int To = DecompositionIndex.CharacterIndexPairs.Length / 2;

			while (true)
			{
				int Mid = (From + To) / 2;

				int k = (int)DecompositionIndex.CharacterIndexPairs[Mid * 2];
				if (InputByte == k)
				{
					return DecompositionIndex.CharacterIndexPairs[(Mid * 2) + 1];
				}

				// no match
				if (Mid == From)
				{
					return -1;
				}

				if (InputByte > k)
				{
					From = Mid;
				}
				else
				{
					To = Mid;
				}
			}
		}

		/// <summary>
		/// The high byte selects a row through IndexRows, where -1 means class 0 for the whole
		/// block, and the low byte selects the column. For 769, that is row IndexRows[3], column 1.
		/// </summary>
		private static int GetCombiningClass(char InputByte)
		{
			int Parent = InputByte >> 8;
			int LastParent = InputByte & 255;

			int Value = CombiningClasses.IndexRows[Parent];

			if (Value > -1)
			{
				return CombiningClasses.Classes[Value, LastParent];
			}

			return 0;
		}

		/// <summary>
		/// Passes repeat until one makes no swap. A nonzero class below the running class num is
		/// moved left past larger classes but never past a starter. Base, 230, 220 becomes base,
		/// 220, 230.
		/// </summary>
		private static void ReorderMarks(System.Text.StringBuilder InputString)
		{
			bool Sorted = false;
			while (!Sorted)
			{
				Sorted = true;
				int num = 0;
				if (InputString.Length > 0)
				{
					num = GetCombiningClass(InputString[0]);
				}

				for (int I = 0; I < InputString.Length - 1; I++)
				{
					int num1 = GetCombiningClass(InputString[I + 1]);
					if (!(num1 == 0 || (int)num <= num1))
					{
						int z = I + 1;
						while (true)
						{
							if (z <= 0)
							{
								break;
							}

							if (GetCombiningClass(InputString[z - 1]) <= num1)
							{
								break;
							}

							char switchnum = InputString[z];
							InputString[z] = InputString[z - 1];
							InputString[z - 1] = switchnum;
							Sorted = false;
							z--;
						}
						num1 = num;
					}
					num = num1;
				}
			}
		}

		/// <summary>
		/// Returns -1 when the high byte has no row. Otherwise the index falls into one of the
		/// ranges that Compose checks.
		/// </summary>
		private static int GetCompositionIndex(char InputByte)
		{
			int Parent = InputByte >> 8;

			if (Parent >= CompositionPairs.IndexRows.Length)
			{
				return -1;

			}
			int ParentLine = CompositionPairs.IndexRows[Parent];

			if (ParentLine == -1)
			{
				return -1;
			}

			int Value = CompositionPairs.Index[ParentLine, InputByte & 255];

			return Value;
		}

		/// <summary>
		/// Jamo are tried first. Next, E may be a starter with a single partner, or V an ender with
		/// a single partner. Otherwise the ender's offset indexes E's MultiStarterComposites row,
		/// where 0 means no composite.
		/// </summary>
		private static int Compose(char E, char V)
		{
			int com = ComposeJamo(E, V);
			if (com != -1)
			{
				return com;
			}
			int Pos = GetCompositionIndex(E);
			if (Pos >= CompositionPairs.FirstSingleStarter && Pos < CompositionPairs.FirstSingleEnder)
			{
				if (V == CompositionPairs.SingleStarterPairs[Pos - CompositionPairs.FirstSingleStarter, 0])
				{
					return CompositionPairs.SingleStarterPairs[Pos - CompositionPairs.FirstSingleStarter, 1];
				}
				else
				{
					return -1;
				}
			}
			int Pos1 = GetCompositionIndex(V);
			if (Pos1 >= CompositionPairs.FirstSingleEnder)
			{
				if (E == CompositionPairs.SingleEnderPairs[Pos1 - CompositionPairs.FirstSingleEnder, 0])
				{
					return CompositionPairs.SingleEnderPairs[Pos1 - CompositionPairs.FirstSingleEnder, 1];
				}
				else
				{
					return -1;
				}
			}

			if (Pos >= 0 && Pos < CompositionPairs.FirstMultiEnder && Pos1 >= CompositionPairs.FirstMultiEnder && Pos1 < CompositionPairs.FirstSingleStarter)
			{
				char[] res = CompositionPairs.MultiStarterComposites[Pos];
				int cm = Pos1 - CompositionPairs.FirstMultiEnder;
				if (cm < res.Length)
				{
					char r = res[cm];
					if (r == 0)
					{
						return -1;
					}
					return r;
				}
			}

			return -1;
		}

		/// <summary>
		/// For 44033, the offset is 1, giving 4352, 4449 and 4520. For 44032, Field3 equals
		/// TrailingBase, so only two jamo are appended.
		/// </summary>
		private static string DecomposeSyllable(char TheBuffer)
		{
			int TheData = (int)TheBuffer - SyllableBase;

			if (TheData < 0 || TheData >= SyllableCount)
			{ // outside of Hangul syllables
				return TheBuffer.ToString();
			}

			System.Text.StringBuilder buffer = new System.Text.StringBuilder();

			int Field1 = LeadingBase + TheData / VowelTrailingCount;
			int Field2 = VowelBase + (TheData % VowelTrailingCount) / TrailingCount;
			int Field3 = TrailingBase + (TheData % TrailingCount);


			buffer.Append((char)Field1);
			buffer.Append((char)Field2);
			if (Field3 != TrailingBase)
			{
				buffer.Append((char)Field3);
			}

			return buffer.ToString();
		}
		/// <summary>
		/// A leading jamo plus a vowel gives SyllableBase + (ch * 21 + cr) * 28. A syllable whose
		/// offset is a multiple of 28 then adds the trailing jamo's distance from TrailingBase.
		/// </summary>
		private static int ComposeJamo(char InputByte, char Type)
		{
			int ch = (int)(InputByte - LeadingBase);
			if (0 <= ch && ch < LeadingCount)
			{
				int cr = Type - VowelBase;
				if (0 <= cr && cr < VowelCount)
				{
					return SyllableBase + (ch * VowelCount + cr) * TrailingCount;
				}
			}
			ch = InputByte - SyllableBase;
			if (0 <= ch && ch < SyllableCount && ch % TrailingCount == 0)
			{
				int htofl = Type - TrailingBase;
				if (0 <= htofl && htofl <= TrailingCount)
				{
					return InputByte + htofl;
				}
			}
			return -1;
		}

        public UnicodeNormalizer()
        {
        }
    }
}
