/*
 * Evaluates PDF Type 4 (PostScript calculator) functions. It compiles the function's decoded
 * stream into a flat instruction list, then runs that list against an operand stack. ParseProgram
 * fills the list once and caches it; setting PostScript clears the cache so the next Calculate
 * reparses. Each procedure gets four reserved slots followed by its body inline. The slots name
 * the conditional operator and hold jump targets for the true body, the false body and the
 * continuation after both bodies. Calculate clamps the inputs to Domain, pushes them, runs Execute
 * from index 0, and clamps what it pops to Range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.PdfFunctions
{
	
	public class PdfPostScriptFunction : PdfFunction
	{
		/// <summary>
		/// Compiled program, or null when it has not been parsed yet. Procedure bodies sit inline
		/// and each one ends with a return instruction.
		/// </summary>
		private List<Instruction> instructions;

		
		/// <summary>
		/// Parses the stream at once, so the instruction list is ready before the first Calculate.
		/// </summary>
		internal PdfPostScriptFunction(Core.Cos.PdfCosDictionary functionDictionary)
			: base(functionDictionary)
		{
			ParseProgram();
		}

		
		/// <summary>
		/// Starts from an empty stream marked FunctionType 4. With no program set, Execute finds no
		/// instructions and Calculate returns values clamped from whatever Pop yields.
		/// </summary>
		public PdfPostScriptFunction()
			: base(new Core.Cos.PdfCosStream())
		{
			FunctionDictionary[PdfNames.FunctionType] = new Core.Cos.PdfCosNumber(4);
		}

		
		/// <summary>
		/// Assigning through the PostScript setter also clears any cached instructions.
		/// </summary>
		public PdfPostScriptFunction(byte[] postScript)
			: this()
		{
			PostScript = postScript;
			FunctionDictionary[PdfNames.FunctionType] = new Core.Cos.PdfCosNumber(4);
		}
        /// <summary>
        /// Number and Operator instructions store a position in this array as their Value, and
        /// Execute maps that position back to a name. The parser and the interpreter must therefore
        /// index the same array.
        /// </summary>
        private static string[] Operators = new string[]
                                              			{
                                              				"abs",
                                              				"add",
                                              				"and",
                                              				"atan",
                                              				"bitshift",
                                              				"ceiling",
                                              				"copy",
                                              				"cos",
                                              				"cvi",
                                              				"cvr",
                                              				"div",
                                              				"dup",
                                              				"eq",
                                              				"exch",
                                              				"exp",
                                              				"false",
                                              				"floor",
                                              				"ge",
                                              				"gt",
                                              				"idiv",
                                              				"index",
                                              				"le",
                                              				"ln",
                                              				"log",
                                              				"lt",
                                              				"mod",
                                              				"mul",
                                              				"ne",
                                              				"neg",
                                              				"not",
                                              				"or",
                                              				"pop",
                                              				"roll",
                                              				"round",
                                              				"sin",
                                              				"sqrt",
                                              				"sub",
                                              				"true",
                                              				"truncate",
                                              				"xor",
                                              				"if",
                                              				"ifelse",
                                              				"return"
                                              			};

		
		public byte[] PostScript
		{
			get
			{
				// FunctionDictionary is treated as a stream here. The constructors shown supply
				// one, either directly or from the parsed dictionary.
				return (this.FunctionDictionary as Core.Cos.PdfCosStream).Stream;
			}
			set
			{
                if (value == null)
                {
                    throw new ArgumentNullException("Stream", "Stream cannot be null.");
                }
                (this.FunctionDictionary as Core.Cos.PdfCosStream).Stream = value;
                // Dropping the compiled program makes the next ParseProgram or Calculate compile
                // the new bytes.
                this.instructions = null;
			}
		}

		
		internal void ParseProgram()
		{
			// Compiles at most once per program. A cached list is reused until the PostScript
			// setter clears it.
			if (this.instructions == null)
			{
				this.instructions = new List<Instruction>();
				// A single 64-byte token buffer is shared by every recursive ParseProcedure call.
				// Each call reads one token into it at a time.
				byte[] tokenBuffer = new byte[64];
				Pcl.PdfLexer reader = new Pcl.PdfLexer((this.FunctionDictionary as Core.Cos.PdfCosStream).DecodedStream);
				// The result is ignored, so whatever instructions were added before a parse stop
				// are kept and executed.
				ParseProcedure(reader, tokenBuffer);
			}
		}

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override double[] Calculate(double[] input)
		{
			OperandStack stack = new OperandStack();
			int inputCount = this.InputCount;
			int outputCount = this.OutputCount;
			double[] output = new double[outputCount];
			double[] domain = this.Domain;
			double[] range = this.Range;
			ParseProgram();
			for (int i = 0; i < inputCount; i++)
			{
				// Clamps each input to its Domain pair [min, max]. With domain 0..1, an input of
				// 1.5 becomes 1 and -0.2 becomes 0.
				double value = (input[i] > domain[2 * i + 1]) ? domain[2 * i + 1] : ((input[i] >= domain[2 * i]) ? input[i] : domain[2 * i]);
				stack.PushNumber(value);
			}
			Execute(stack, 0);
			// Pops in reverse, so the topmost stack value becomes the last output. Each value is
			// then clamped to its Range pair the same way the inputs were clamped to Domain.
			for (int i = outputCount - 1; i >= 0; i--)
			{
				double value = stack.Pop();
				output[i] = (value > range[2 * i + 1]) ? range[2 * i + 1] : ((value >= range[2 * i]) ? value : range[2 * i]);
			}
			return output;
		}

		
		/// <summary>
		/// Appends instructions until a closing brace, where it adds a return and answers true. It
		/// answers false on end of input, a read failure, an unknown keyword or a malformed
		/// conditional, and that stops every enclosing level as well.
		/// </summary>
		private bool ParseProcedure(Pcl.PdfLexer reader, byte[] tokenBuffer)
		{
			bool success = true;
			int tokenLength = 0;
			Pcl.PdfTokenType tokenType = Pcl.PdfTokenType.Null;
			Instruction instruction = null;
			// Index of the four reserved slots for the latest procedure. Slot 0 is the operator,
			// slot 1 the false-body jump, slot 2 the true-body jump and slot 3 the continuation
			// jump.
			int conditionalSlot = -1;
			int firstProcedure = -1;
			int secondProcedure = -1;
			while (success)
			{
				tokenLength = reader.ReadToken(tokenBuffer, out tokenType);
				if (tokenLength < 0)
				{
					success = false;
					break;
				}
				switch (tokenType)
				{
				case Pcl.PdfTokenType.EndOfFile:
					success = false;
					break;
				case Pcl.PdfTokenType.Integer:
				case Pcl.PdfTokenType.Real:
				{
					double number = Pcl.PdfStrings.ParseNumber(tokenBuffer, 0, tokenLength);
					instruction = new Instruction(InstructionType.Number, number);
					this.instructions.Add(instruction);
					break;
				}
				case Pcl.PdfTokenType.ProcedureStart:
				{
					// Reserves the slots before the body is parsed, so the body lands directly
					// after them. For the outermost braces of a program, no if or ifelse follows,
					// so these slots stay None and Execute steps over them.
					conditionalSlot = this.instructions.Count;
					secondProcedure = -1;
					this.instructions.Add(new Instruction());
					this.instructions.Add(new Instruction());
					this.instructions.Add(new Instruction());
					this.instructions.Add(new Instruction());
					// The body starts right after the four placeholder slots.
					firstProcedure = this.instructions.Count;
					success = ParseProcedure(reader, tokenBuffer);
					if (success)
					{
						tokenLength = reader.ReadToken(tokenBuffer, out tokenType);
						if (tokenLength < 0)
						{
							success = false;
							break;
						}
						// A second procedure immediately after the first makes this an ifelse
						// candidate. Its body follows the first body's return.
						if (tokenType == Pcl.PdfTokenType.ProcedureStart)
						{
							secondProcedure = this.instructions.Count;
							success = ParseProcedure(reader, tokenBuffer);
							if (!success)
							{
								break;
							}
							tokenLength = reader.ReadToken(tokenBuffer, out tokenType);
							if (tokenLength < 0)
							{
								success = false;
								break;
							}
						}
						// Example: for "{ 1 } { 0 } ifelse" with conditionalSlot k, the true body
						// fills k+4..k+5, the false body fills k+6..k+7, and the continuation is
						// k+8.
						if (tokenType == Pcl.PdfTokenType.OtherKeyword)
						{
							string operatorName = Pcl.WinAnsiEncoding.Instance.GetString(tokenBuffer, 0, tokenLength);
							if (operatorName == "if")
							{
								// A plain if with two procedures fails the parse. For if, slot k+1
								// stays None.
								if (secondProcedure >= 0)
								{
									success = false;
								}
								else
								{
									this.instructions[conditionalSlot].Type = InstructionType.Operator;
									this.instructions[conditionalSlot].Value = Array.IndexOf(PdfPostScriptFunction.Operators, "if");
									this.instructions[conditionalSlot + 2].Type = InstructionType.Jump;
									this.instructions[conditionalSlot + 2].Value = firstProcedure;
									this.instructions[conditionalSlot + 3].Type = InstructionType.Jump;
									// The continuation is the index just past the last body, so
									// execution skips both inline bodies after the branch runs.
									this.instructions[conditionalSlot + 3].Value = this.instructions.Count;
								}
							}
							else if (operatorName == "ifelse")
							{
								// An ifelse with only one procedure fails the parse.
								if (secondProcedure < 0)
								{
									success = false;
								}
								else
								{
									this.instructions[conditionalSlot].Type = InstructionType.Operator;
									this.instructions[conditionalSlot].Value = Array.IndexOf(PdfPostScriptFunction.Operators, "ifelse");
									this.instructions[conditionalSlot + 1].Type = InstructionType.Jump;
									this.instructions[conditionalSlot + 1].Value = secondProcedure;
									this.instructions[conditionalSlot + 2].Type = InstructionType.Jump;
									this.instructions[conditionalSlot + 2].Value = firstProcedure;
									this.instructions[conditionalSlot + 3].Type = InstructionType.Jump;
									this.instructions[conditionalSlot + 3].Value = this.instructions.Count;
								}
							}
							else
							{
								success = false;
							}
						}
						else
						{
							success = false;
						}
					}
					break;
				}
				// Each closing brace emits return, which ends the recursive Execute that ran this
				// body.
				case Pcl.PdfTokenType.ProcedureEnd:
				{
					instruction = new Instruction();
					instruction.Type = InstructionType.Operator;
					instruction.Value = Array.IndexOf(PdfPostScriptFunction.Operators, "return");
					this.instructions.Add(instruction);
					return true;
				}
				case Pcl.PdfTokenType.OtherKeyword:
				{
					string operatorName = Pcl.WinAnsiEncoding.Instance.GetString(tokenBuffer, 0, tokenLength);
					// Bare keywords must be in Operators. An unknown name ends the parse with
					// false.
					int operatorIndex = Array.IndexOf(PdfPostScriptFunction.Operators, operatorName);
					if (operatorIndex < 0)
					{
						success = false;
					}
					else
					{
						instruction = new Instruction(InstructionType.Operator, operatorIndex);
						this.instructions.Add(instruction);
					}
					break;
				}
				// Token types not handled above, such as names or strings, end the parse.
				default:
					success = false;
					break;
				}
			}
			return success;
		}

		/// <summary>
		/// Runs instructions from startIndex until a return, an unrecognized operator name or the
		/// end of the list. Conditionals recurse into a body and then resume at their continuation
		/// index.
		/// </summary>
		private void Execute(OperandStack stack, int startIndex)
		{
			int firstInt = 0;
			int secondInt = 0;
			double first = 0;
			double second = 0;
			bool condition = true;
			bool otherCondition = true;
			for (int i = startIndex; i < this.instructions.Count; i++)
			{
				switch (this.instructions[i].Type)
				{
				case InstructionType.Number:
					stack.PushNumber(this.instructions[i].Value);
					break;
				case InstructionType.Operator:
				{
					// The stored double is cast back to an array position.
					string operatorName = PdfPostScriptFunction.Operators[(int)this.instructions[i].Value];
					switch (operatorName)
					{
					case "abs":
						stack.PushNumber(Math.Abs(stack.Pop()));
						break;
					case "add":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushNumber(first + second);
						break;
					case "and":
						// The type tag on the top operand picks logical or bitwise behaviour. The
						// operand below it is not checked.
						if (stack.IsBooleanOnTop)
						{
							condition = stack.PopBoolean();
							otherCondition = stack.PopBoolean();
							stack.PushBoolean(condition && otherCondition);
						}
						else
						{
							firstInt = (int)stack.Pop();
							secondInt = (int)stack.Pop();
							stack.PushNumber(firstInt & secondInt);
						}
						break;
					case "atan":
						second = stack.Pop();
						first = stack.Pop();
						// The result is in degrees, normalized into 0..360. For example, atan of
						// -1 and 1 gives Atan2 = -45, which becomes 315.
						first = Math.Atan2(first, second) * 180 / 3.141592653589793;
						if (first < 0)
						{
							first += 360;
						}
						stack.PushNumber(first);
						break;
					case "bitshift":
						secondInt = (int)stack.Pop();
						firstInt = (int)stack.Pop();
						if (secondInt > 0)
						{
							stack.PushNumber(firstInt << secondInt);
						}
						else if (secondInt < 0)
						{
							// A negative count shifts right as unsigned. For example, -8 bitshift
							// -1 yields 2147483644, not -4.
							stack.PushNumber((uint)firstInt >> -secondInt);
						}
						else
						{
							stack.PushNumber(firstInt);
						}
						break;
					case "ceiling":
						first = stack.Pop();
						stack.PushNumber(Math.Ceiling(first));
						break;
					case "copy":
						stack.Copy();
						break;
					case "cos":
						first = stack.Pop();
						// Angles are taken in degrees and converted to radians for Math.Cos. Sin
						// does the same.
						stack.PushNumber(Math.Cos(first * 3.141592653589793 / 180));
						break;
					case "cvi":
						stack.PushNumber((int)stack.Pop());
						break;
					case "cvr":
						stack.PushNumber(stack.Pop());
						break;
					case "div":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushNumber(first / second);
						break;
					case "dup":
						stack.Duplicate();
						break;
					case "eq":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushBoolean(first == second);
						break;
					case "exch":
						stack.Exchange();
						break;
					case "exp":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushNumber(Math.Pow(first, second));
						break;
					case "false":
						stack.PushBoolean(false);
						break;
					case "floor":
						first = stack.Pop();
						stack.PushNumber(Math.Floor(first));
						break;
					case "ge":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushBoolean(first >= second);
						break;
					case "gt":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushBoolean(first > second);
						break;
					// Both operands are cast to int. A zero divisor here or in mod raises
					// DivideByZeroException, whereas div on doubles yields infinity or NaN.
					case "idiv":
						secondInt = (int)stack.Pop();
						firstInt = (int)stack.Pop();
						stack.PushNumber(firstInt / secondInt);
						break;
					case "index":
						stack.Index();
						break;
					case "le":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushBoolean(first <= second);
						break;
					case "ln":
						first = stack.Pop();
						stack.PushNumber(Math.Log(first));
						break;
					case "log":
						first = stack.Pop();
						stack.PushNumber(Math.Log10(first));
						break;
					case "lt":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushBoolean(first < second);
						break;
					case "mod":
						secondInt = (int)stack.Pop();
						firstInt = (int)stack.Pop();
						stack.PushNumber(firstInt % secondInt);
						break;
					case "mul":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushNumber(first * second);
						break;
					case "ne":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushBoolean(first != second);
						break;
					case "neg":
						first = stack.Pop();
						stack.PushNumber(-first);
						break;
					case "not":
						if (stack.IsBooleanOnTop)
						{
							condition = stack.PopBoolean();
							stack.PushBoolean(!condition);
						}
						else
						{
							firstInt = (int)stack.Pop();
							stack.PushNumber(~firstInt);
						}
						break;
					case "or":
						if (stack.IsBooleanOnTop)
						{
							condition = stack.PopBoolean();
							otherCondition = stack.PopBoolean();
							stack.PushBoolean(condition || otherCondition);
						}
						else
						{
							firstInt = (int)stack.Pop();
							secondInt = (int)stack.Pop();
							stack.PushNumber(firstInt | secondInt);
						}
						break;
					case "pop":
						stack.Pop();
						break;
					case "roll":
						secondInt = (int)stack.Pop();
						firstInt = (int)stack.Pop();
						stack.Roll(firstInt, secondInt);
						break;
					// Rounds halves upward: 2.5 gives 3 and -2.5 gives -2.
					case "round":
						first = stack.Pop();
						stack.PushNumber(Math.Floor(first + 0.5));
						break;
					case "sin":
						first = stack.Pop();
						stack.PushNumber(Math.Sin(first * 3.141592653589793 / 180));
						break;
					case "sqrt":
						first = stack.Pop();
						stack.PushNumber(Math.Sqrt(first));
						break;
					case "sub":
						second = stack.Pop();
						first = stack.Pop();
						stack.PushNumber(first - second);
						break;
					case "true":
						stack.PushBoolean(true);
						break;
					// The int cast drops the fraction toward zero, so -2.7 becomes -2.
					case "truncate":
						first = stack.Pop();
						stack.PushNumber((double)((int)first));
						break;
					case "xor":
						if (stack.IsBooleanOnTop)
						{
							condition = stack.PopBoolean();
							otherCondition = stack.PopBoolean();
							stack.PushBoolean(condition ^ otherCondition);
						}
						else
						{
							secondInt = (int)stack.Pop();
							firstInt = (int)stack.Pop();
							stack.PushNumber(firstInt ^ secondInt);
						}
						break;
					// Runs the true body when the condition holds. It then sets i one before the
					// continuation so the loop's increment lands exactly on it.
					case "if":
						condition = stack.PopBoolean();
						if (condition)
						{
							Execute(stack, (int)this.instructions[i + 2].Value);
						}
						// This line is reached on both paths, so the inline bodies are never run a
						// second time by falling through.
						i = (int)this.instructions[i + 3].Value - 1;
						break;
					case "ifelse":
						condition = stack.PopBoolean();
						if (condition)
						{
							Execute(stack, (int)this.instructions[i + 2].Value);
						}
						else
						{
							Execute(stack, (int)this.instructions[i + 1].Value);
						}
						i = (int)this.instructions[i + 3].Value - 1;
						break;
					// Ends this Execute level, which returns control to the conditional that
					// called it or to Calculate.
					case "return":
						return;
					default:
						return;
					}
					break;
				}
				// None and Jump instructions are only data for conditionals, so they are stepped
				// over.
				default:
					break;
				}
			}
		}

		
		/// <summary>
		/// One compiled step. Value holds the literal for Number, an Operators position for
		/// Operator, and an instruction index for Jump.
		/// </summary>
		private class Instruction
		{
			private InstructionType type;
			private double value;

			
			/// <summary>
			/// Gives type None and value 0, which is the placeholder reserved ahead of each
			/// procedure.
			/// </summary>
			internal Instruction()
			{
			}

			
			internal Instruction(InstructionType type, double value)
			{
				this.type = type;
				this.value = value;
			}

			
			internal InstructionType Type
			{
				get
				{
					return this.type;
				}
				set
				{
					this.type = value;
				}
			}

			
			internal double Value
			{
				get
				{
					return this.value;
				}
				set
				{
					this.value = value;
				}
			}

			
			/// <summary>
			/// Formats as "Type:Value", for example "Number:2" or "Jump:8".
			/// </summary>
			public virtual string Describe()
			{
				return string.Format("{0}:{1}", this.type, this.value);
			}
		}

		
		/// <summary>
		/// A stack kept as two parallel lists, values and type tags, with count matching their
		/// length. Booleans are stored as 1 or 0 so that every slot holds a double.
		/// </summary>
		private class OperandStack
		{
			private const byte BooleanValue = 0;
			private const byte NumericValue = 1;

			private List<double> values;
			private List<byte> types;
			private int count;

			
			internal OperandStack()
			{
				this.values = new List<double>();
				this.types = new List<byte>();
				this.count = 0;
			}

			
			internal void PushNumber(double value)
			{
				this.values.Add(value);
				this.types.Add(NumericValue);
				this.count++;
			}

			
			internal void PushBoolean(bool value)
			{
				this.values.Add(value ? 1 : 0);
				this.types.Add(BooleanValue);
				this.count++;
			}

			
			/// <summary>
			/// An empty stack yields 0 instead of throwing. Every numeric operator therefore sees
			/// missing operands as zeros.
			/// </summary>
			internal double Pop()
			{
				if (this.count <= 0)
				{
					return 0;
				}
				double result = this.values[this.count - 1];
				this.values.RemoveAt(this.count - 1);
				this.types.RemoveAt(this.count - 1);
				this.count--;
				return result;
			}

			
			/// <summary>
			/// Copies both the value and its type tag, so a duplicated boolean stays a boolean.
			/// </summary>
			internal void Duplicate()
			{
				if (this.count <= 0)
				{
					return;
				}
				this.values.Add(this.values[this.count - 1]);
				this.types.Add(this.types[this.count - 1]);
				this.count++;
			}

			
			internal void Exchange()
			{
				if (this.count <= 1)
				{
					return;
				}
				double top = this.values[this.count - 1];
				double below = this.values[this.count - 2];
				this.values[this.count - 1] = below;
				this.values[this.count - 2] = top;
				byte topType = this.types[this.count - 1];
				byte belowType = this.types[this.count - 2];
				this.types[this.count - 1] = belowType;
				this.types[this.count - 2] = topType;
			}

			
			/// <summary>
			/// Pops n, then pushes a copy of the item n places below the new top. With a b c on the
			/// stack, 0 index pushes c and 2 index pushes a. An out-of-range n pushes nothing.
			/// </summary>
			internal void Index()
			{
				int depth = (int)this.Pop();
				if (depth < 0 || depth >= this.count)
				{
					return;
				}
				this.values.Add(this.values[this.count - depth - 1]);
				this.types.Add(this.types[this.count - depth - 1]);
				this.count++;
			}

			
			/// <summary>
			/// Pops n and appends the top n items in their order. With a b c on the stack, 2 copy
			/// gives a b c b c. Zero or too large an n is a no-op.
			/// </summary>
			internal void Copy()
			{
				int itemCount = (int)this.Pop();
				if (itemCount <= 0 || itemCount > this.count)
				{
					return;
				}
				int firstItem = this.values.Count - itemCount;
				for (int i = 0; i < itemCount; i++)
				{
					this.values.Add(this.values[firstItem + i]);
					this.types.Add(this.types[firstItem + i]);
					this.count++;
				}
			}

			
			/// <summary>
			/// Reads any value, number or boolean, as true when it is positive. An empty stack
			/// reads as false.
			/// </summary>
			internal bool PopBoolean()
			{
				if (this.count <= 0)
				{
					return false;
				}
				double value = this.values[this.count - 1];
				this.values.RemoveAt(this.count - 1);
				this.types.RemoveAt(this.count - 1);
				this.count--;
				return value > 0;
			}

			
			/// <summary>
			/// False when empty, so the logical operators then fall back to their integer branch.
			/// </summary>
			internal bool IsBooleanOnTop
			{
				get
				{
					return this.count <= 0 ? false : this.types[this.count - 1] == BooleanValue;
				}
			}

			
			/// <summary>
			/// Rotates the top itemCount items; shift is normalized into 0..itemCount-1. With a b c
			/// on the stack, 3 1 roll gives c a b, while 3 -1 becomes 2 steps and gives b c a. An
			/// itemCount larger than the stack is capped to the stack size.
			/// </summary>
			internal void Roll(int itemCount, int shift)
			{
				if (itemCount > this.values.Count)
				{
					itemCount = this.values.Count;
				}
				if (itemCount <= 0)
				{
					return;
				}
				if (shift >= 0)
				{
					shift %= itemCount;
				}
				else
				{
					shift = -shift % itemCount;
					if (shift != 0)
					{
						shift = itemCount - shift;
					}
				}
				// Each pass moves the top item down to the bottom of the window and slides the
				// rest up by one, carrying the type tags along with the values.
				for (int i = 0; i < shift; i++)
				{
					double item = this.values[this.count - 1];
					byte itemType = this.types[this.count - 1];
					for (int j = this.count - 1; j > this.count - itemCount; j--)
					{
						this.values[j] = this.values[j - 1];
						this.types[j] = this.types[j - 1];
					}
					this.values[this.count - itemCount] = item;
					this.types[this.count - itemCount] = itemType;
				}
			}
		}

		
		/// <summary>
		/// None marks unfilled reserved slots, and Execute ignores both None and Jump.
		/// </summary>
		private enum InstructionType
		{
			None,
			Number,
			Operator,
			Jump
		}
	}
}
