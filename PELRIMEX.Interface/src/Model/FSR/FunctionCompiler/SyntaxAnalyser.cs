/*
 * Checks a token list against arithmetic grammar with a state machine and, in the same pass,
 * splits it into StackableMathFunction nodes, one per parenthesis group. The state records the
 * kind of the last accepted token. Each token changes the state, opens a child function, returns
 * to the parent, or stops the run with a code in LastRunError. A sign after a high-priority
 * operator is held as a flag and folded into the next number or group. At the end, parentheses
 * must balance and the last state must be a number or a closing parenthesis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;

namespace PELRIMEX.Interface.Model.FSR.FunctionCompiler
{
	public class SyntaxAnalyser
	{
		/// <summary>
		/// Values are powers of two, but Run only compares them with ==.
		/// </summary>
		public enum SyntaxAnalyseStatus
		{
			STARTUP = 1,
			NUMBER = 2,
			FLAGGED_NUMBER = 4,
			LOW_PRIORITY_OPERATION = 8,
			HIGH_PRIORITY_OPERATION = 16,
			STACK_DOWN = 32,
			STACK_UP = 64,
			CLOSE = 128
		}

		/// <summary>
		/// Index 0 is the root. Each opening parenthesis appends a child, and the parent stores
		/// that child's index.
		/// </summary>
		private List<StackableMathFunction> _lstMathFunctions;
		private readonly List<FunctionWord> _lstFunctionWord;

		/// <summary>
		/// Set only on failure paths, so after a successful Run it still holds whatever an earlier
		/// run left there.
		/// </summary>
		private SyntaxErrorCode _eLastRunError;

		public SyntaxAnalyser(List<FunctionWord> lstFunctionWord)
		{
			_lstFunctionWord = lstFunctionWord;
		}

		public List<FunctionWord> FunctionWordList { get { return _lstFunctionWord; } }
		public List<StackableMathFunction> MathFunctions
		{
			get
			{
				if (_lstMathFunctions == null)
					_lstMathFunctions = new List<StackableMathFunction>();
				return _lstMathFunctions;
			}
		}

		public SyntaxErrorCode LastRunError { get { return _eLastRunError; } }

		public bool Run()
		{
			bool bState = true;
			SyntaxAnalyseStatus eAnalyseStatus = SyntaxAnalyseStatus.STARTUP;
			int iStackUpCount = 0;
			int iStackDownCount = 0;
			FunctionWord oCurrFlagedItem = null;
			StackableMathFunction oCurrStackMathFunction = new StackableMathFunction();
			// Each Run starts a fresh list with a new root, discarding the previous result.
			_lstMathFunctions = new List<StackableMathFunction>();
			_lstMathFunctions.Add(oCurrStackMathFunction);

			foreach (FunctionWord oFuncWord in _lstFunctionWord)
			{
				// A leading sign is accepted here, so "-3" is valid, but an opening high-priority
				// operator such as "*3" is not.
				if (eAnalyseStatus == SyntaxAnalyseStatus.STARTUP)
				{
					if (oFuncWord.IsNumber())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.NUMBER;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else if (oFuncWord.Type.Equals(FunctionWordType.OPEN_PARENTHESIS))
						StackUp(ref eAnalyseStatus, ref iStackUpCount, ref oCurrStackMathFunction);
					else if (oFuncWord.IsLowPriorityOperation())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.LOW_PRIORITY_OPERATION;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else
					{
						bState = false;
						_eLastRunError = SyntaxErrorCode.ERROR_STARTUP_EXPECTED;
						break;
					}
				}
				else if (eAnalyseStatus == SyntaxAnalyseStatus.NUMBER)
				{
					if (oFuncWord.IsLowPriorityOperation())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.LOW_PRIORITY_OPERATION;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else if (oFuncWord.IsHightPriorityOperation())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.HIGH_PRIORITY_OPERATION;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else if (oFuncWord.Type.Equals(FunctionWordType.OPEN_PARENTHESIS))
						StackUp(ref eAnalyseStatus, ref iStackUpCount, ref oCurrStackMathFunction);
					else if (oFuncWord.Type.Equals(FunctionWordType.CLOSE_PARENTHESIS))
					{
						if (!StackDown(ref eAnalyseStatus, iStackUpCount, ref iStackDownCount, ref oCurrStackMathFunction))
						{
							bState = false;
							break;
						}
					}
					else
					{
						bState = false;
						_eLastRunError = SyntaxErrorCode.INVALID_AFTER_NUMBER_VALUE;
						break;
					}
				}
				else if (eAnalyseStatus == SyntaxAnalyseStatus.LOW_PRIORITY_OPERATION)
				{
					// Two low-priority operators in a row are rejected: in "2+-3" the "-" after
					// "+" fails with AFTER_LOW_PRIORITY_OPERATION_ERROR.
					if (oFuncWord.Type.Equals(FunctionWordType.OPEN_PARENTHESIS))
						StackUp(ref eAnalyseStatus, ref iStackUpCount, ref oCurrStackMathFunction);
					else if (oFuncWord.IsNumber())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.NUMBER;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else
					{
						bState = false;
						_eLastRunError = SyntaxErrorCode.AFTER_LOW_PRIORITY_OPERATION_ERROR;
						break;
					}
				}
				else if (eAnalyseStatus == SyntaxAnalyseStatus.HIGH_PRIORITY_OPERATION)
				{
					if (oFuncWord.IsNumber())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.NUMBER;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else if (oFuncWord.IsLowPriorityOperation())
					{
						// In "2*-3" the "-" is not added as a word. It is remembered and applied
						// to the 3 in the FLAGGED_NUMBER state.
						eAnalyseStatus = SyntaxAnalyseStatus.FLAGGED_NUMBER;
						oCurrFlagedItem = oFuncWord;
					}
					else if (oFuncWord.Type.Equals(FunctionWordType.OPEN_PARENTHESIS))
						StackUp(ref eAnalyseStatus, ref iStackUpCount, ref oCurrStackMathFunction);
					else
					{
						bState = false;
						_eLastRunError = SyntaxErrorCode.AFTER_HIGH_PRIORITY_OPERATION_ERROR;
						break;
					}
				}
				else if (eAnalyseStatus == SyntaxAnalyseStatus.STACK_UP)
				{
					if (oFuncWord.IsNumber())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.NUMBER;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else if (oFuncWord.IsLowPriorityOperation())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.LOW_PRIORITY_OPERATION;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else if (oFuncWord.Type.Equals(FunctionWordType.OPEN_PARENTHESIS))
						StackUp(ref eAnalyseStatus, ref iStackUpCount, ref oCurrStackMathFunction);
					else
					{
						bState = false;
						_eLastRunError = SyntaxErrorCode.ERROR_AFTER_PARENTHESIS_OPENING;
						break;
					}
				}
				else if (eAnalyseStatus == SyntaxAnalyseStatus.STACK_DOWN)
				{
					if (oFuncWord.IsNumber())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.NUMBER;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else if (oFuncWord.IsLowPriorityOperation())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.LOW_PRIORITY_OPERATION;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else if (oFuncWord.IsHightPriorityOperation())
					{
						eAnalyseStatus = SyntaxAnalyseStatus.HIGH_PRIORITY_OPERATION;
						oCurrStackMathFunction.AddWord(oFuncWord);
					}
					else if (oFuncWord.Type.Equals(FunctionWordType.CLOSE_PARENTHESIS))
					{
						if (!StackDown(ref eAnalyseStatus, iStackUpCount, ref iStackDownCount, ref oCurrStackMathFunction))
						{
							bState = false;
							break;
						}
					}
					else
					{
						bState = false;
						_eLastRunError = SyntaxErrorCode.ERROR_AFTER_PARENTHESIS_CLOSING;
						break;
					}
				}
				else if (eAnalyseStatus == SyntaxAnalyseStatus.FLAGGED_NUMBER)
				{
					if (oFuncWord.IsNumber() && oCurrFlagedItem != null)
					{
						eAnalyseStatus = SyntaxAnalyseStatus.NUMBER;
						// A held "+" adds the number unchanged. A held "-" is prefixed to the
						// number with AddHeader, so "2*-3" stores "-3".
						if (oCurrFlagedItem.Type.Equals(FunctionWordType.OPERATOR_SUM))
						{
							oCurrStackMathFunction.AddWord(oFuncWord);
							oCurrFlagedItem = null;
						}
						else if (oCurrFlagedItem.Type.Equals(FunctionWordType.OPERATOR_SUBTRACTION))
						{
							oFuncWord.AddHeader("-");
							oCurrStackMathFunction.AddWord(oFuncWord);
							oCurrFlagedItem = null;
						}
						else
						{
							bState = false;
							_eLastRunError = SyntaxErrorCode.ERROR_FLAGGING_NUMBER;
							break;
						}
					}
					else if (oFuncWord.Type.Equals(FunctionWordType.OPEN_PARENTHESIS) && oCurrFlagedItem != null)
					{
						// For "2*-(1+1)", the word from CreateLessOne is added to the current
						// function before the group opens. A held "+" adds nothing.
						if (oCurrFlagedItem.Type.Equals(FunctionWordType.OPERATOR_SUBTRACTION))
							oCurrStackMathFunction.AddWord(FunctionWord.CreateLessOne());
						StackUp(ref eAnalyseStatus, ref iStackUpCount, ref oCurrStackMathFunction);
					}
					else
					{
						bState = false;
						_eLastRunError = SyntaxErrorCode.ERROR_FLAGGING_NUMBER;
						break;
					}
				}
				else
				{
					bState = false;
					_eLastRunError = SyntaxErrorCode.GENERAL_STATUS_ERROR;
					break;
				}
			}

			if (bState)
			{
				// Extra closing parentheses already fail inside StackDown, so a mismatch here
				// means an opening one was never closed.
				if (iStackUpCount != iStackDownCount)
				{
					bState = false;
					_eLastRunError = SyntaxErrorCode.PARENTHESIS_CLOSING_MISSING;
				}
				else
				{
					// Inputs such as "2+" or "2*" end in an operator state and fail. An empty
					// token list stays in STARTUP and also fails.
					if (CanBeFinal(eAnalyseStatus))
						eAnalyseStatus = SyntaxAnalyseStatus.CLOSE;
					else
					{
						bState = false;
						_eLastRunError = SyntaxErrorCode.UNEXPECTED_TERMINATION;
					}
				}
			}
			return bState;
		}

		private static bool CanBeFinal(SyntaxAnalyseStatus eAnalyseStatus)
		{
			return eAnalyseStatus == SyntaxAnalyseStatus.NUMBER || eAnalyseStatus == SyntaxAnalyseStatus.STACK_DOWN;
		}
		/// <summary>
		/// Counts the closing parenthesis before checking it: in "(1))" the second ")" makes the
		/// count 1 - 2 &lt; 0. That sets INVALID_PARENTHESIS_CLOSING, and the caller stops the run.
		/// </summary>
		private bool StackDown(ref SyntaxAnalyseStatus eAnalyseStatus, int iStackUpCount,
			ref int iStackDownCount, ref StackableMathFunction oCurrStackableFunction)
		{
			bool bReturn = false;
			eAnalyseStatus = SyntaxAnalyseStatus.STACK_DOWN;
			iStackDownCount++;
			if (iStackUpCount - iStackDownCount < 0)
				_eLastRunError = SyntaxErrorCode.INVALID_PARENTHESIS_CLOSING;
			else
			{
				bReturn = true;
				oCurrStackableFunction = oCurrStackableFunction.Parent;
			}
			return bReturn;
		}

		/// <summary>
		/// The current function records the new child's future index first. With only the root
		/// present, the first "(" stores 1, and the child is then appended at index 1.
		/// </summary>
		private void StackUp(ref SyntaxAnalyseStatus eAnalyseStatus, ref int iStackUpCount,
			ref StackableMathFunction oCurrStackableFunction)
		{
			eAnalyseStatus = SyntaxAnalyseStatus.STACK_UP;
			iStackUpCount++;
			oCurrStackableFunction.AddStackRef(_lstMathFunctions.Count);
			oCurrStackableFunction = new StackableMathFunction(oCurrStackableFunction);
			_lstMathFunctions.Add(oCurrStackableFunction);
		}
	}
}
