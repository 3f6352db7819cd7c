/*
 * Turns a displayable PLC expression string into a TxPlcExpressionBuilder expression in three
 * stages. The string overload first loads the shared syntax provider with operands: either the
 * given signals or the factory's signals, plus the factory's functions. It then splits the text
 * into words with ParseExpressionToWords and resolves each word to an expression element. The
 * element overload feeds operators and operands to a new TxPlcExpressionBuilder in order. When it
 * meets a function operand it hands the same enumerator to ExtractFunctionParameters, which
 * consumes the bracketed arguments and calls back into the element overload for arguments longer
 * than one element. Any unresolved word or rejected element makes the whole call return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Ui.WPF;

namespace SolroTor.PlcExpression
{
    internal class CApPlcExpressionBuilder : ITxExpressionBuilder
    {
        /// <summary>
        /// Operators are loaded once in the constructor, but operands are replaced on every string
        /// GetExpression call, so the operand set from the last call stays in place until the next
        /// one. The tokenizer also relies on this provider to recognise operator characters.
        /// </summary>
        TxExpressionSyntaxProvider m_syntaxProvider;
        public CApPlcExpressionBuilder()
        {
            m_syntaxProvider = new TxExpressionSyntaxProvider();
            // This must happen before any parsing, because ParseExpressionToWords asks the
            // provider whether each single character is an operator.
            m_syntaxProvider.InitializeOperators(CApPlcExpressionElementsFactory.Instance.Operators);
        }

        /// <summary>
        /// Calls the out overload through the interface and discards the text of the first word
        /// that failed to resolve.
        /// </summary>
        public Tecnomatix.Engineering.ITxExpression GetExpression(string displayableExpressionString, IEnumerable<ITxPlcSignal> specificSignals = null)
        {
            string failedParam;
            return (this as ITxExpressionBuilder).GetExpression(displayableExpressionString, out failedParam, specificSignals);
        }

        /// <summary>
        /// Returns null when a word cannot be resolved, and failedOperand then holds that word's
        /// text; on success failedOperand stays null. A null or empty signal list falls back to the
        /// factory's full signal list.
        /// </summary>
        public Tecnomatix.Engineering.ITxExpression GetExpression(string displayableExpressionString, out string failedOperand, IEnumerable<ITxPlcSignal> specificSignals = null)
        {
            failedOperand = null;
            bool success = true;
            if (specificSignals != null && specificSignals.Count() > 0)
            {
                List<ITxExpressionOperand> prepareSignals = new List<ITxExpressionOperand>();

                foreach (var signal in specificSignals)
                {
                    // Each signal is wrapped so the provider can match it by Name, and the builder
                    // later receives the signal object itself through Object.
                    prepareSignals.Add(new CApPlcExpressionSignalOperand()
                    {
                        Name = signal.Name,
                        Object = signal
                    });
                }
                
                // Functions are added even when only specific signals are allowed, so function
                // calls in the text still resolve.
                var operands = prepareSignals.Union(CApPlcExpressionElementsFactory.Instance.Functions);
                m_syntaxProvider.InitializeOperands(operands);
            }
            else
            {
                System.Collections.Generic.IEnumerable<ITxExpressionOperand> operands = CApPlcExpressionElementsFactory.Instance.Signals.Union(CApPlcExpressionElementsFactory.Instance.Functions);
                m_syntaxProvider.InitializeOperands(operands);
            }

            List<ExpressionWord> words = ParseExpressionToWords(displayableExpressionString);
            List<ITxExpressionElement> expressionElements = new List<ITxExpressionElement>();
            foreach (ExpressionWord word in words)
            {
                // Empty words are skipped. The first word the provider cannot map stops the loop,
                // so later words are never looked up.
                if (string.IsNullOrEmpty(word.Text) == false)
                {
                    ITxExpressionElement element = m_syntaxProvider.GetElement(word.Text);
                    if (element != null)
                    {
                        expressionElements.Add(element);
                    }
                    else
                    {
                        success = false;
                        failedOperand = word.Text;
                        break;
                    }
                }
            }

            if (success)
            {
                // Even when every word resolved, the element overload can still return null if the
                // builder rejects the sequence.
                return (this as ITxExpressionBuilder).GetExpression(expressionElements);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adds elements to the builder in enumeration order and returns null as soon as an element
        /// is rejected or a parameter delimiter appears outside a function call. The enumerator is
        /// shared with ExtractFunctionParameters, so a function's arguments are consumed there and
        /// never reach this loop.
        /// </summary>
        public Tecnomatix.Engineering.ITxExpression GetExpression(IEnumerable<ITxExpressionElement> elements)
        {
            bool success = true;
            TxPlcExpressionBuilder builder = new TxPlcExpressionBuilder();
            IEnumerator<ITxExpressionElement> iter = elements.GetEnumerator();
            ITxExpressionElement element = null;

            while (iter.MoveNext())
            {
                element = iter.Current;
                if (element is ITxExpressionOperator)
                {
                    ITxExpressionOperator op = element as ITxExpressionOperator;
                    // The operator's Index is cast straight to TxPlcExpressionOperator, so it must
                    // equal the matching enum value.
                    success = builder.TryAdd((TxPlcExpressionOperator)op.Index);
                }
                else if (element is ITxExpressionOperand)
                {
                    ITxExpressionOperand operand = element as ITxExpressionOperand;

                    // Function operands are tested before the value and Object checks because a
                    // function element is also an operand.
                    if (element is CApPlcExpressionFunctionOperand)
                    {
                        CApPlcExpressionFunctionOperand element_cast = element as CApPlcExpressionFunctionOperand;
                        List<TxPlcFunctionParameterData> parameters = new List<TxPlcFunctionParameterData>();
                        // This advances the shared enumerator past the function's arguments, up to
                        // the close bracket that brings the bracket depth back to zero, so the
                        // outer loop continues after the call.
                        success = ExtractFunctionParameters(iter, element_cast, parameters);
                        if (success)
                        {
                            // User functions are added by name; built-ins are added by casting
                            // Index to TxPlcExpressionFunctionType.
                            if (element_cast.IsUserFunction)
                            {
                                success = builder.TryAdd(element_cast.Name, new System.Collections.ArrayList(parameters));
                            }
                            else
                            {
                                success = builder.TryAdd((TxPlcExpressionFunctionType)element_cast.Index, new System.Collections.ArrayList(parameters));
                            }
                        }
                    }
                    else if (element is TxExpressionValueOperand)
                    {
                        // The literal's PLC data type comes from the runtime type of its Object:
                        // bool maps to Bit, UInt16 to Word, Int16 to Int, UInt32 to DWord, Int32
                        // to DInt and float to Real.
                        TxExpressionValueOperand tmp = element as TxExpressionValueOperand;
                        TxPlcValue plcValue = new TxPlcValue();
                        if (tmp.Object is bool)
                        {
                            plcValue.BooleanValue = (bool)tmp.Object;
                            success = builder.TryAdd(TxPlcSignalDataType.Bit, plcValue);
                        }
                        else if (tmp.Object is UInt16)
                        {
                            plcValue.WordValue = (UInt16)tmp.Object;
                            success = builder.TryAdd(TxPlcSignalDataType.Word, plcValue);
                        }
                        else if (tmp.Object is Int16)
                        {
                            plcValue.IntValue = (Int16)tmp.Object;
                            success = builder.TryAdd(TxPlcSignalDataType.Int, plcValue);
                        }
                        else if (tmp.Object is UInt32)
                        {
                            plcValue.DWordValue = (UInt32)tmp.Object;
                            success = builder.TryAdd(TxPlcSignalDataType.DWord, plcValue);
                        }
                        else if (tmp.Object is Int32)
                        {
                            plcValue.DIntValue = (Int32)tmp.Object;
                            success = builder.TryAdd(TxPlcSignalDataType.DInt, plcValue);
                        }
                        else if (tmp.Object is float)
                        {
                            plcValue.RealValue = (float)tmp.Object;
                            success = builder.TryAdd(TxPlcSignalDataType.Real, plcValue);
                        }
                    }
                    else if (operand.Object == null)
                    {
                        // An operand with no bound object is added by its name alone.
                        success = builder.TryAdd(element.Name);
                    }
                    else if (operand.Object is ITxPlcSignal)
                    {
                        // Bound operands go through the builder overload for the object's
                        // interface, tested in this order: signal, logic behavior entry,
                        // parameter, constant.
                        success = builder.TryAdd(operand.Object as ITxPlcSignal);
                    }
                    else if (operand.Object is ITxPlcLogicBehaviorEntry)
                    {
                        success = builder.TryAdd(operand.Object as ITxPlcLogicBehaviorEntry);
                    }
                    else if (operand.Object is ITxPlcLogicBehaviorParameter)
                    {
                        success = builder.TryAdd(operand.Object as ITxPlcLogicBehaviorParameter);
                    }
                    else if (operand.Object is ITxPlcLogicBehaviorConstant)
                    {
                        success = builder.TryAdd(operand.Object as ITxPlcLogicBehaviorConstant);
                    }
                }
                else if (element is TxExpressionFunctionParameterDelimiter)
                {
                    // End of parameter
                    success = false;
                }
                
                // A delimiter that reaches this loop lies outside any function call and has set
                // success to false. Any false result stops processing at once.
                if (success == false)
                {
                    break;
                }
            }

            if (!success)
            {
                return null;
            }
            else
            {
                return builder.Expression;
            }
        }

        /// <summary>
        /// Splits the text into words whose positions are half-open, so EndPosition is one past the
        /// last character. Whitespace, single-character operators, double quotes and commas
        /// separate words. Operators and commas become one-character words of their own, and text
        /// between double quotes becomes one word without the quotes, with inner spaces kept. A
        /// null string throws when Length is read.
        /// </summary>
        public List<ExpressionWord> ParseExpressionToWords(string expressionString)
        {
            List<ExpressionWord> words = new List<ExpressionWord>();
            string toParse = expressionString;
            // Example x "a b" y: the space at index 1 ends x and moves startPos to 2. The opening
            // quote at 2 sets this flag but leaves startPos at 2. The space at 4 is ignored
            // because it is inside the quotes. The closing quote at 6 yields Substring(3, 3),
            // which is a b. The final y is added after the loop.
            bool insideQuatationMarks = false;
            int startPos = 0;
            int endPos = 0;
            for (int i = 0; i < toParse.Length; i++)
            {
                // Only a separator character can end a word; any other character just lets i
                // advance.
                if ( char.IsWhiteSpace(toParse[i]) || m_syntaxProvider.IsOperator(toParse[i].ToString()) || IsQuatationMark(toParse[i]) || IsComma(toParse[i]))
                {
                    if (insideQuatationMarks)
                    {
                        // Inside quotes only the closing quote ends the word. The text is read
                        // from startPos + 1 because the opening quote did not move startPos.
                        if (IsQuatationMark(toParse[i]))
                        {
                            endPos = i-1;
                            ExpressionWord item = new ExpressionWord();
                            item.StartPosition = startPos + 1;
                            item.EndPosition = endPos + 1;
                            item.Text = toParse.Substring(startPos + 1, endPos - startPos);
                            // A quoted word that is empty or holds only whitespace is dropped.
                            if (!string.IsNullOrEmpty(item.Text.Trim()))
                            {
                                words.Add(item);
                            }
                        }
                    }
                    else
                    {
                        // Add word until
                        if (i > 0 && char.IsWhiteSpace(toParse[i - 1]) == false && m_syntaxProvider.IsOperator(toParse[i-1].ToString()) == false)
                        {
                            // The pending word is emitted only if the previous character was
                            // neither whitespace nor an operator, so runs of separators such as
                            // two spaces do not produce empty words.
                            endPos = i - 1;
                            ExpressionWord item = new ExpressionWord();
                            item.StartPosition = startPos;
                            item.EndPosition = endPos + 1;
                            item.Text = toParse.Substring(startPos, endPos - startPos + 1);
                            if (!string.IsNullOrEmpty(item.Text.Trim()))
                            {
                                words.Add(item);
                            }

                        }

                        // Add operator if not inside quatation marks
                        if (!insideQuatationMarks && (m_syntaxProvider.GetElement(toParse[i].ToString()) is ITxExpressionOperator || IsComma(toParse[i])))
                        {
                            // Operators and commas are kept as words so the syntax provider can
                            // resolve them later; whitespace and quote characters are not emitted.
                            ExpressionWord item = new ExpressionWord();
                            endPos = i - 1;
                            item.StartPosition = endPos + 1;
                            item.EndPosition = i + 1;
                            item.Text = (toParse[i]).ToString();

                            if (!string.IsNullOrEmpty(item.Text.Trim()))
                            {
                                words.Add(item);
                            }
                        }
                    }
                }

                // The flag is toggled after the checks above, so an opening quote is handled as
                // outside the quotes and a closing quote as inside.
                if (IsQuatationMark(toParse[i]))
                {
                    insideQuatationMarks = !insideQuatationMarks;
                }

                // startPos moves past a separator only outside quotes, which is why it stays on
                // the opening quote while a quoted word is read.
                if (!insideQuatationMarks && (char.IsWhiteSpace(toParse[i]) || m_syntaxProvider.IsOperator(toParse[i].ToString()) || IsQuatationMark(toParse[i]) || IsComma(toParse[i])))
                {
                    startPos = i + 1;
                }
            }

            // No separator ends the text after the last separator, so that word is added here. If
            // a quote was never closed, this tail starts at the opening quote and includes it.
            ExpressionWord lastitem = new ExpressionWord();
            lastitem.StartPosition = startPos;
            lastitem.EndPosition = toParse.Length;
            lastitem.Text = toParse.Substring(startPos, toParse.Length - startPos);
            if (!string.IsNullOrEmpty(lastitem.Text.Trim()))
            {
                words.Add(lastitem);
            }

            return words;
        }

         /// <summary>
         /// Reads a function's arguments from iter, which stands on the function operand, and adds
         /// one TxPlcFunctionParameterData per argument to parameters. Returns false for unbalanced
         /// brackets, too many or too few arguments, an empty argument, a lone operator argument,
         /// or an argument expression the builder rejects.
         /// </summary>
         private bool ExtractFunctionParameters(IEnumerator<ITxExpressionElement> iter, CApPlcExpressionFunctionOperand func,  List<TxPlcFunctionParameterData> parameters)
        {

            object param_types_obj = new System.Collections.ArrayList();
            Tecnomatix.Engineering.PrivateImplementationDetails.TxLogicBehaviorUserFunctionUtilities.GetInstance().GetUserFunctionParametersTypes(func.Name, ref param_types_obj);
            System.Collections.ArrayList param_types = param_types_obj as System.Collections.ArrayList;

            // Arguments are first collected as raw element lists, one per argument, beginning with
            // a list for the first argument.
            List<List<ITxExpressionElement>> params_list = new List<List<ITxExpressionElement>>(func.NumOfParameters);

            int currentParamIndex = 0;
            params_list.Add(new List<ITxExpressionElement>());
            // Depth 1 means inside this function's own brackets. Only delimiters at that depth
            // separate its arguments, so the delimiters of nested calls stay inside the current
            // argument.
            int bracketParsingDepth = 0;

            // Extract expression parameters list
            while (iter.MoveNext())
            {
                ITxExpressionElement element = iter.Current;
                if (element is TxExpressionFunctionParameterDelimiter && bracketParsingDepth == 1)
                {
                    currentParamIndex++;
                    // A delimiter that would start argument number NumOfParameters + 1 means there
                    // are too many arguments.
                    if (currentParamIndex == func.NumOfParameters)
                    {
                        // We finished the numOfParam and we still have param delimiter
                        return false;
                    }
                    params_list.Add(new List<ITxExpressionElement>());
                }
                else if (element is ITxExpressionOperator)
                {

                    // check for function delimiters
                    ITxExpressionOperator operatorElement = element as ITxExpressionOperator;
                    if (operatorElement.Index == (int)TxPlcExpressionOperator.OpenSpecial)
                    {
                        bracketParsingDepth++;
                        // The first open bracket belongs to this function and is dropped. Nested
                        // open brackets are kept so the argument can be rebuilt as an expression.
                        if (bracketParsingDepth != 1) // don't add open function inside the param list
                        {
                            params_list[currentParamIndex].Add(element);
                        }
                    }
                    else if (operatorElement.Index == (int)TxPlcExpressionOperator.CloseSpecial)
                    {
                        // The close bracket that returns the depth to zero ends the call and is
                        // not stored.
                        bracketParsingDepth--;

                        if (bracketParsingDepth == 0)
                        {// Close function delimiter
                            break;
                        }
                        else
                        {
                            params_list[currentParamIndex].Add(element);
                        }
                    }
                    else
                    {
                        params_list[currentParamIndex].Add(element);
                    }
                }
                else
                {
                    params_list[currentParamIndex].Add(element);
                }
            }

            // A nonzero depth here means the elements ran out before the function's closing
            // bracket.
            if (bracketParsingDepth != 0)
            {
                // inbalanced 
                return false;
            }

            // A function without parameters succeeds with an empty parameters list, whatever
            // elements were collected.
            if (func.NumOfParameters == 0)
            {
                return true;
            }

            // Example F OpenSpecial a Delimiter b + c CloseSpecial with NumOfParameters 2: the one
            // delimiter leaves currentParamIndex at 1, so 1 + 1 == 2 passes. Then a becomes a
            // single-operand parameter, and b + c becomes an expression parameter.
            if ( (currentParamIndex+1) != func.NumOfParameters)
            {
                // We didn't fill all the params return false
                return false;
            }
            int param_index = -1;
            foreach (var param in params_list)
            {
                param_index++;
                if (param.Count == 0)
                {
                    return false;
                }
                else if (param.Count == 1)
                {
                    // A one-element argument is converted directly, using the same branches as the
                    // element overload of GetExpression.
                    var element = param[0];
                    if (element is ITxExpressionOperator)
                    {
                        // can't be a operator as a single param
                        return false;
                    }
                    else if (element is ITxExpressionOperand)
                    {
                        ITxExpressionOperand operand = element as ITxExpressionOperand;
                        TxPlcFunctionParameterData p = new TxPlcFunctionParameterData();
                        if (element is CApPlcExpressionFunctionOperand)
                        {
                            CApPlcExpressionFunctionOperand function = element as CApPlcExpressionFunctionOperand;
                            List<TxPlcFunctionParameterData> inner_params = new List<TxPlcFunctionParameterData>();

                            // param holds only this element, so Skip(1) yields nothing, and the
                            // call succeeds only for a function with no parameters. A nested call
                            // written with brackets has several elements and goes through the
                            // expression branch below.
                            if (ExtractFunctionParameters(param.Skip(1).GetEnumerator(), function, inner_params) == false)
                            {
                                return false;
                            }
                            else
                            {
                                if (function.IsUserFunction)
                                {
                                    p.SetAsFunction(function.Name, new System.Collections.ArrayList(inner_params));
                                }
                                else
                                {
                                    p.SetAsFunction(function.Index, new System.Collections.ArrayList(inner_params));
                                }
                                parameters.Add(p);
                            }
                        }
                        else if (element is TxExpressionValueOperand)
                        {
                            // The literal's data type is chosen from its Object's runtime type,
                            // with the same mapping as in the element overload.
                            TxExpressionValueOperand tmp = element as TxExpressionValueOperand;
                            TxPlcValue plcValue = new TxPlcValue();
                            if (tmp.Object is bool)
                            {
                                plcValue.BooleanValue = (bool)tmp.Object;
                                p.SetAsValue(TxPlcSignalDataType.Bit, plcValue);
                            }
                            else if (tmp.Object is UInt16)
                            {
                                plcValue.WordValue = (UInt16)tmp.Object;
                                p.SetAsValue(TxPlcSignalDataType.Word, plcValue);
                            }
                            else if (tmp.Object is Int16)
                            {
                                plcValue.IntValue = (Int16)tmp.Object;
                                p.SetAsValue(TxPlcSignalDataType.Int, plcValue);
                            }
                            else if (tmp.Object is UInt32)
                            {
                                plcValue.DWordValue = (UInt32)tmp.Object;
                                p.SetAsValue(TxPlcSignalDataType.DWord, plcValue);
                            }
                            else if (tmp.Object is Int32)
                            {
                                plcValue.DIntValue = (Int32)tmp.Object;
                                p.SetAsValue(TxPlcSignalDataType.DInt, plcValue);
                            }
                            else if (tmp.Object is float)
                            {
                                plcValue.RealValue = (float)tmp.Object;
                                p.SetAsValue(TxPlcSignalDataType.Real, plcValue);
                            }
                            parameters.Add(p);
                        }
                        else if (operand.Object == null)
                        {
                            // An operand with no bound object becomes a placeholder named after
                            // the element.
                            p.SetAsPlaceHolder(element.Name);
                            parameters.Add(p);
                        }
                        else if (operand.Object is ITxPlcSignal)
                        {
                            p.SetAsSignal(operand.Object as ITxPlcSignal);
                            parameters.Add(p);
                        }
                        else if (operand.Object is ITxPlcLogicBehaviorEntry)
                        {
                            p.SetAsEntry(operand.Object as ITxPlcLogicBehaviorEntry);
                            parameters.Add(p);
                        }
                        else if (operand.Object is ITxPlcLogicBehaviorParameter)
                        {
                            p.SetAsParameter(operand.Object as ITxPlcLogicBehaviorParameter);
                            parameters.Add(p);
                        }
                        else if (operand.Object is ITxPlcLogicBehaviorConstant)
                        {
                            p.SetAsConstant(operand.Object as ITxPlcLogicBehaviorConstant);
                            parameters.Add(p);
                        }
                    }
                }
                else
                {
                    // A longer argument is built as a full sub-expression through the element
                    // overload, which handles nested calls by coming back into this method.
                    ITxExpression tmpExp = (this as ITxExpressionBuilder).GetExpression(param);
                    if (tmpExp != null)
                    {
                        TxPlcFunctionParameterData p = new TxPlcFunctionParameterData();
                        p.SetAsExpression(tmpExp);
                        parameters.Add(p);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Parses the text of the operand's Object for the requested data type. If parsing fails,
        /// or the type has no case here, the TxPlcValue is returned as newly constructed. A null
        /// Object throws on ToString.
        /// </summary>
        private TxPlcValue GetPlcValueFromValueOperand(TxExpressionValueOperand valueOperand, TxPlcSignalDataType paramType)
         {
             TxPlcValue value = new TxPlcValue();
             switch (paramType)
             {
                 case TxPlcSignalDataType.Bit:
                     bool bVal;
                     if (bool.TryParse(valueOperand.Object.ToString(), out bVal))
                     {
                         value.BooleanValue = bVal;
                     }
                     break;
                 // Byte text is parsed as a ushort before being stored in ByteValue.
                 case TxPlcSignalDataType.Byte:
                     ushort byteVal;
                     if (ushort.TryParse(valueOperand.Object.ToString(), out byteVal))
                     {
                         value.ByteValue = byteVal;
                     }
                     break;
                 case TxPlcSignalDataType.Word:
                     UInt16 wVal;
                     if (UInt16.TryParse(valueOperand.Object.ToString(), out wVal))
                     {
                         value.WordValue = wVal;
                     }
                     break;
                 case TxPlcSignalDataType.DWord:
                     UInt32 dwVal;
                     if (UInt32.TryParse(valueOperand.Object.ToString(), out dwVal))
                     {
                         value.DWordValue = dwVal;
                     }
                     break;
                 case TxPlcSignalDataType.Int:
                     Int16 iVal;
                     if (Int16.TryParse(valueOperand.Object.ToString(), out iVal))
                     {
                         value.IntValue = iVal;
                     }
                     break;
                 case TxPlcSignalDataType.DInt:
                     Int32 diVal;
                     if (Int32.TryParse(valueOperand.Object.ToString(), out diVal))
                     {
                         value.DIntValue = diVal;
                     }
                     break;
                 case TxPlcSignalDataType.Real:
                     float fVal;
                     // float.TryParse without a format provider uses the current culture's decimal
                     // separator.
                     if (float.TryParse(valueOperand.Object.ToString(), out fVal))
                     {
                         value.RealValue = fVal;
                     }
                     break;

             }
             return value;
         }

         private bool IsComma(char c)
         {
             return c == ','; 
         }

         private bool IsQuatationMark(char c)
         {
             return c == '\"';
         }
    }
}
