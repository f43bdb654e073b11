using System;
using System.Linq;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// A stack of numeric values.
	/// </summary>
	internal class NumberStack
	{
		/// <summary>
		/// The stack default capacity.
		/// </summary>
		private const int _stackDefaultCapacity = 128;

		/// <summary>
		/// The stack values array.
		/// </summary>
		private double[] _values;

		/// <summary>
		/// The index of the top value.
		/// </summary>
		private int _topIndex;

		/// <summary>
		/// The index of the bottom value.
		/// </summary>
		private int _bottomIndex;

		/// <summary>
		/// A value indicating whether the stack is active.
		/// </summary>
		private bool _isActive;

		/// <summary>
		/// Initializes a new instance of the <see cref="NumberStack"/> class.
		/// </summary>
		internal NumberStack()
			: this(_stackDefaultCapacity)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NumberStack"/> class.
		/// </summary>
		/// <param name="capacity">The initial stack capacity.</param>
		internal NumberStack(int capacity)
			: this(capacity, false)
		{
		}
        /// <summary>
        /// Initializes a new instance of the <see cref="NumberStack"/> class.
        /// </summary>
        /// <param name="capacity">The initial stack capacity.</param>
        /// <param name="isActive">Whether the stack should be active.</param>
        internal NumberStack(int capacity, bool isActive)
        {
            _values = new double[capacity];
            _topIndex = -1;
            _bottomIndex = 0;
            _isActive = isActive;
        }

        /// <summary>
        /// Gets the size of the stack.
        /// </summary>
        /// <value>The size of the stack.</value>
        internal int Size
        {
            get
            {
                // Top sits one below bottom when empty, so Size is 0 after construction or Clear.
                return _topIndex - _bottomIndex + 1;
            }
        }
        /// <summary>
        /// Insert value into the stack.
        /// </summary>
        /// <param name="value">The value to insert into stack.</param>
        internal void Push(double value)
        {

            // Grows by a fixed 128 slots rather than doubling; existing values keep their
            // positions.
            if (_topIndex + 1 >= _values.Length)
            {
                double[] newStack = new double[_values.Length + _stackDefaultCapacity];
                Array.Copy(_values, 0, newStack, 0, _values.Length);
                _values = newStack;
            }

            _topIndex++;
            _values[_topIndex] = value;
        }

        /// <summary>
        /// Checks the top value of the stack.
        /// </summary>
        /// <returns>Top value.</returns>
        internal double Peek()
        {
            // An empty stack yields 0, which cannot be told apart from a pushed 0.
            if (Size == 0)
            {
                return 0;
            }
            return _values[_topIndex];
        }

        /// <summary>
        /// Pops the top value.
        /// </summary>
        /// <returns>The popped value.</returns>
        internal double Pop()
        {
            if (Size == 0)
            {
                return 0;
            }
            double result = _values[_topIndex];
            _topIndex--;

            if (Size == 0)
            {
                Clear();
            }
           return result;
        }

        /// <summary>
        /// Pops the bottom value.
        /// </summary>
        /// <returns>The popped value.</returns>
        internal double PopBottom()
        {
            double result = 0;

            if (Size == 0)
            {
                return 0;
            }
            result = _values[_bottomIndex];
            _bottomIndex++;
            // Resetting both indices once empty lets the front of the array be reused; slots below
            // the bottom are otherwise never reclaimed.
            if (Size == 0)
            {
                Clear();
            }
            return result;
        }

        /// <summary>
        /// Clears the stack.
        /// </summary>
        internal void Clear()
        {
            _topIndex = -1;
            _bottomIndex = 0;
        }

        /// <summary>
        /// Gets the value from the stack.
        /// </summary>
        /// <param name="index">The value index.</param>
        /// <returns>The accessed value.</returns>
        internal double this[int index]
        {
            get
            {
                // The index is relative to the bottom, so 0 is the oldest value still held, even
                // after PopBottom.
                return _values[index + _bottomIndex];
            }
        }

        /// <summary>
        /// Rotates the stack elements.
        /// </summary>
        /// <param name="count">The number of elements to rotate.</param>
        /// <param name="amount">The rotate amount.</param>
        internal void Roll(int count, int amount)
        {
            // Rolling more values than the stack holds, or by a multiple of count, leaves the
            // stack as it is.
            if (count <= 0 || count > Size || amount == 0 || amount % count == 0)
            {
                return;
            }

			// C# remainder keeps the sign of amount, so amount ends up between -(count-1) and
			// count-1, and never zero after the guard.
			amount = amount % count; // remove unnecessary rotation count;

            double[] rolledElements = new double[count];
            // A positive amount moves each of the top count values that many places toward the
            // top, wrapping around: a,b,c with c on top and amount 1 becomes c,a,b.
            if (amount > 0)
            {
                int nextRollIndex = amount;
                for (int i = 0; i < count; i++)
                {
                    rolledElements[nextRollIndex] = _values[_topIndex - (count - 1) + i];
                    nextRollIndex++;
                    if (nextRollIndex >= rolledElements.Length)
                    {
                        nextRollIndex = 0;
                    }
                }
            }
            else
            {
                // A negative amount moves values toward the bottom, filling from index
                // count-1+amount downward: a,b,c with amount -1 becomes b,c,a.
                int nextRollIndex = rolledElements.Length + amount - 1;
                for (int i = (count - 1); i >= 0; i--)
                {
                    rolledElements[nextRollIndex] = _values[_topIndex - ((count - 1) - i)];
                    nextRollIndex--;
                    if (nextRollIndex < 0)
                    {
                        nextRollIndex = rolledElements.Length - 1;
                    }
                }
            }

            // The rotated block goes back over the same top count slots, so Size and both indices
            // stay unchanged.
            Array.Copy(rolledElements, 0, _values, _topIndex - rolledElements.Length + 1, rolledElements.Length);
        }
    }
}
