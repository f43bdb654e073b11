using System;

namespace Mivoza.Pdf.Render.Pcl

{
	/// <summary>
	/// Computes fixed-point resampling weights (in units of 1/256) for resizing
	/// a row of samples with a given filter kernel.
	/// </summary>
	internal class Resampler

	{

		private int index;

		private int windowSize;

		private int noOps;

		private bool done;

		private int newRow;

		/// <summary>
		/// Slots 0..count-1 hold each row's start offset. Each row block is [first source, length,
		/// weights...].
		/// </summary>
		private int[] contributions;



		public Resampler()

		{

		}



		/// <summary>
		/// Gets or sets Index.
		/// </summary>
		internal int Index

		{

			get

			{

				return index;

			}

			set

			{

				index = value;

			}

		}



		/// <summary>
		/// Gets or sets WindowSize.
		/// </summary>
		internal int WindowSize

		{

			get

			{

				return windowSize;

			}

			set

			{

				windowSize = value;

			}

		}



		/// <summary>
		/// Gets or sets NoOps.
		/// </summary>
		internal int NoOps

		{

			get

			{

				return noOps;

			}

			set

			{

				noOps = value;

			}

		}



		/// <summary>
		/// Gets or sets Done.
		/// </summary>
		internal bool Done

		{

			get

			{

				return done;

			}

			set

			{

				done = value;

			}

		}



		/// <summary>
		/// Gets or sets NewRow.
		/// </summary>
		internal int NewRow

		{

			get

			{

				return newRow;

			}

			set

			{

				newRow = value;

			}

		}



		/// <summary>
		/// Gets or sets Contributions.
		/// </summary>
		internal int[] Contributions

		{

			get

			{

				return contributions;

			}

			set

			{

				contributions = value;

			}

		}



		/// <summary>
		/// Creates a resampler with its contribution table allocated.
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="inSize"></param>
		/// <param name="outSize"></param>
		/// <param name="count"></param>
		/// <param name="noOps"></param>
		/// <param name="done"></param>
		/// <returns></returns>
		internal static Resampler Create(ResizeFilter filter, int inSize, double outSize, int count, int noOps, bool done)

		{

			int windowSize;

			// When enlarging, each output sample sees 2 * Support source samples.
			if (inSize > outSize)

			{

				// Example: Support 2 and 100 samples shrunk to 25 gives ceil(2*2*100/25) = 16
				// samples, capped at inSize.
				windowSize = (int)Math.Ceiling(2 * filter.Support * inSize / outSize);

				if (windowSize > inSize)

					windowSize = inSize;

			}

			else

				windowSize = 2 * filter.Support;



			Resampler resampler = new Resampler();

			// BeginRow raises Index once per row and Build once more at the end, so after Build it
			// equals count.
			resampler.Index = -1;

			resampler.WindowSize = windowSize;

			// windowSize + 3 ints per row (offset slot, first, length, weights), plus one extra
			// block past the last row that WrapRow uses as scratch. With windowSize 4 and count 4
			// this is 1 + 7*5 = 36.
			resampler.Contributions = new int[(1 + (windowSize + 3) * (count + 1))];

			// This makes row 0 begin right after the offset table. BeginRow then overwrites the
			// slot with that same offset.
			resampler.Contributions[0] = count;

			resampler.NoOps = noOps;

			resampler.Done = done;



			return resampler;

		}



		/// <summary>
		/// Starts the contribution list of an output row.
		/// </summary>
		/// <param name="resampler"></param>
		/// <param name="row"></param>
		internal static void BeginRow(Resampler resampler, int row)

		{

			resampler.Index++;



			resampler.NewRow = 1;



			int start;



			if (row == 0)

				start = resampler.Contributions[0];

			else

			{

				// Blocks are packed, and each starts after the previous row's two header slots and
				// its current length. Rows must therefore begin in order 0, 1, 2...
				start = resampler.Contributions[row - 1];

				start += 2 + resampler.Contributions[start + 1];

			}



			resampler.Contributions[row] = start;



			// A row starts empty with first 0 and length 0. It stays that way if every weight
			// rounds to 0.
			resampler.Contributions[start] = 0;

			resampler.Contributions[start + 1] = 0;

		}



		/// <summary>
		/// Adds the weight of a source sample to an output row;
		/// the weight is stored as (int)(256 * weight + 0.5).
		/// </summary>
		/// <param name="resampler"></param>
		/// <param name="row"></param>
		/// <param name="source"></param>
		/// <param name="filter"></param>
		/// <param name="offset"></param>
		/// <param name="scale"></param>
		/// <param name="filterScale"></param>
		/// <param name="inSize"></param>
		/// <param name="outSize"></param>
		internal static void AddContribution(Resampler resampler, int row, int source, ResizeFilter filter, double offset, double scale, double filterScale, int inSize, double outSize)

		{

			// Distance between the output centre and the source centre mapped into output space.
			// When enlarging, filterScale turns it into source units.
			double x = (row - offset + 0.5 - (source + 0.5) * outSize / inSize) * filterScale;



			if (x < 0)

				x = -x;



			double weight = filter.Function(x) * scale;



			int first, length, pos;



			// Rounded to units of 1/256: a weight of 0.3 gives 77.
			int value = (int)(256 * weight + 0.5);



			// Zero weights neither widen the span nor move first.
			if (value == 0)

				return;



			// Sources outside 0..inSize-1 are clamped to the edge with weight 0, so they only
			// stretch the span to the border.
			if (source < 0)

			{

				source = 0;

				value = 0;

			}

			else if (source >= inSize)

			{

				source = inSize - 1;

				value = 0;

			}



			// The first stored weight of a row sets where its span begins.
			if (resampler.NewRow != 0)

			{

				resampler.NewRow = 0;



				pos = resampler.Contributions[row];



				resampler.Contributions[pos] = source;

				resampler.Contributions[pos + 1] = 0;

			}



			pos = resampler.Contributions[row];



			first = resampler.Contributions[pos++];

			length = resampler.Contributions[pos++];



			// To grow leftward, weights shift up one slot, a 0 goes in front, and first drops
			// until it reaches source.
			while (source < first)

			{

				for (int k = length; k > 0; k--)

					resampler.contributions[pos + k] = resampler.contributions[pos + k - 1];



				resampler.contributions[pos] = 0;



				first--;

				length++;



				resampler.contributions[pos - 2] = first;

				resampler.contributions[pos - 1] = length;

			}



			// Past the end, the gap is zero-filled, then the weight is stored and the new length
			// recorded.
			if (source - first >= length)

			{

				while (source - first >= ++length)

					resampler.contributions[pos + length - 1] = 0;



				resampler.contributions[pos + source - first] = value;



				resampler.contributions[pos - 1] = length;

			}

			else

			{

				// Inside the span, weights for the same source add up.
				resampler.contributions[pos + source - first] += value;

			}

		}



		/// <summary>
		/// Stores the row's weights in a circular window of WindowSize entries.
		/// </summary>
		/// <param name="resampler"></param>
		/// <param name="row"></param>
		/// <param name="inSize"></param>
		internal static void WrapRow(Resampler resampler, int row, int inSize)

		{

			// Rearranges weights so that source s lands in slot s % WindowSize. Example:
			// WindowSize 4, first 5, length 3 puts sources 5, 6, 7 in slots 1, 2, 3, with a 0 in
			// slot 0.
			int start = resampler.Contributions[row];



			int first, length;



			first = resampler.Contributions[start++];

			length = resampler.Contributions[start++];



			int rev_size = resampler.WindowSize;



			// Scratch area just past the row's window, where the next row will start; that row is
			// not yet written.
			int temp = start + rev_size;



			for (int i = 0; i < length; i++)

				resampler.Contributions[temp + i] = resampler.Contributions[start + i];



			int offs = 0;



			if (length < rev_size)

			{

				Array.Clear(resampler.Contributions, temp + length, rev_size - length);



				length = rev_size;



				// A span running past the last source is moved back to end at inSize. offs keeps
				// each weight in the slot of its original source.
				if ((first + length) > inSize)

				{

					offs = (first + length) - inSize;

					first = inSize - length;



					resampler.contributions[start - 2] = first;

				}



				resampler.contributions[start - 1] = length;

			}



			for (int i = 0; i < length; i++)

				resampler.contributions[start + (first + i + offs) % rev_size] = resampler.contributions[temp + i];

		}



		/// <summary>
		/// Adjusts the largest weight of a row so that the weights add up to 256.
		/// </summary>
		/// <param name="resampler"></param>
		/// <param name="row"></param>
		/// <param name="count"></param>
		internal static void NormalizeRow(Resampler resampler, int row, int count)

		{

			int pos, length, sum, max, maxPos;

			int w;

			pos = resampler.Contributions[row];



			sum = 0;

			// Starts at -256 so that negative Lanczos or Mitchell weights can still be chosen.
			max = -(1 * 0x100);

			maxPos = 0;



			pos++;



			length = resampler.Contributions[pos++];



			for (int i = 0; i < length; i++)

			{

				w = resampler.Contributions[pos++];

				sum += w;



				if (w > max)

				{

					max = w;

					// pos has already moved on, so the largest weight is at maxPos - 1. For an
					// empty row maxPos stays 0, and the check below then skips the row.
					maxPos = pos;

				}

			}



			// Inner rows are always brought to a total of 256, so 60, 130, 60 becomes 60, 136, 60.
			// The first and last rows are only lowered, and only when they exceed 256.
			if (((row != 0) && (row != (count - 1))) || sum > (1 * 0x100))

				if ((maxPos - 1) >= 0)

					resampler.Contributions[maxPos - 1] += ((1 * 0x100) - sum);

		}



		/// <summary>
		/// Builds the weights of all output rows.
		/// </summary>
		/// <param name="inSize"></param>
		/// <param name="offset"></param>
		/// <param name="outSize"></param>
		/// <param name="filter"></param>
		/// <param name="wrap"></param>
		/// <param name="count"></param>
		/// <param name="noOps"></param>
		/// <param name="done"></param>
		/// <returns></returns>
		internal static Resampler Build(int inSize, double offset, double outSize, ResizeFilter filter, int wrap, int count, int noOps, bool done)

		{

			Resampler resampler;

			double scale, filterScale;



			if (outSize < inSize)

			{

				// When shrinking, weights are scaled down and the support widened by 1/scale. For
				// example, Lanczos3 from 100 to 50 reaches 6 source samples on each side.
				scale = outSize / inSize;

				filterScale = 1.0;

			}

			else

			{

				scale = 1.0;

				filterScale = inSize / outSize;

			}



			double support = filter.Support / scale;



			resampler = Create(filter, inSize, outSize, count, noOps, done);



			if (resampler == null)

				return null;



			for (int i = 0; i < count; i++)

			{

				int first, last;



				// Source coordinate of output sample i's centre. Example: i 0, offset 0, 100 to 50
				// gives 0.5, so Triangle with support 2 visits sources -1..2.
				double center = (i - offset + 0.5) * inSize / outSize - 0.5;



				first = (int)Math.Ceiling(center - support);

				last = (int)Math.Floor(center + support);



				BeginRow(resampler, i);



				for (; first <= last; first++)

					AddContribution(resampler, i, first, filter, offset, scale, filterScale, inSize, outSize);



				NormalizeRow(resampler, i, count);



				// Wrapping runs after normalizing and pads the row to WindowSize, so the next
				// BeginRow skips a full window.
				if (wrap != 0)

					WrapRow(resampler, i, inSize);

			}



			resampler.Index++;



			return resampler;

		}



	}



}
