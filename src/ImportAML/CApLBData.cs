/*
 * Holds one function block read from PLCopen XML: its input, output and local variables, split
 * into entries, exits, parameters and constants, plus its body and an import status. The name
 * lookups, the import check and the expression converter all read these same lists.
 * GetPlcExpression cuts a text expression into words with ParseExpressionToWords, then maps each
 * word to an operator from the shared supportedOperators table, to a named entry, parameter or
 * constant, or to a literal, and feeds it to a TxPlcExpressionBuilder. Named variables reach the
 * builder only through their CreatedPlcElement, so those variables must be created before
 * expressions that use them are converted.
 */
using IcException = System.Runtime.InteropServices.COMException;

using Ic = Tecnomatix.Engineering;
using InCm = Tecnomatix.Engineering.Plc;

namespace SolroTor.ImportAML
{
    using System.Collections.Generic;
    using EngineeringInternalExtension.DataTypes;
    using InCmEx = EngineeringInternalExtension.Plc;
    using Tecnomatix.Engineering;
    using Tecnomatix.Engineering.Plc;

    class CApLBData
    {
        // Data that came from PLCopenXML
        public string Name { get; set; }
        /// <summary>
        /// The lookups and import checks below accept a null list as well as an empty one and treat
        /// both as having no members.
        /// </summary>
        public List<CApLBDataEntry> Entries { get; set; }
        public List<CApLBDataExit> Exits { get; set; }
        public List<CApLBDataParameter> Parameters { get; set; }
        public List<CApLBDataConstant> Constants { get; set; }
        /// <summary>
        /// May be null; IsPartiallyImported then leaves the body out of its check.
        /// </summary>
        public CApLBBody Body { get; set; }

        /// <summary>
        /// Returns the first entry whose Name equals varName under string.Compare, which is
        /// case-sensitive and culture-aware, so with duplicate names the earliest one wins. The
        /// result is null when the list is null, empty or has no match, and the loop stops as soon
        /// as retVal is set.
        /// </summary>
        public CApLBDataEntry GetEntryByName(string varName)
        {
            CApLBDataEntry retVal = null;
            if (Entries != null && Entries.Count > 0)
            {
                for (int i = 0; retVal == null && i < Entries.Count; i++)
                {
                    if (string.Compare(Entries[i].Name, varName) == 0)
                    {
                        retVal = Entries[i];
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same first-match search as GetEntryByName, over Exits; GetPlcExpression does not consult
        /// exits.
        /// </summary>
        public CApLBDataExit GetExitByName(string varName)
        {
            CApLBDataExit retVal = null;
            if (Exits != null && Exits.Count > 0)
            {
                for (int i = 0; retVal == null && i < Exits.Count; i++)
                {
                    if (string.Compare(Exits[i].Name, varName) == 0)
                    {
                        retVal = Exits[i];
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same first-match search, over Parameters.
        /// </summary>
        public CApLBDataParameter GetParameterByName(string varName)
        {
            CApLBDataParameter retVal = null;
            if (Parameters != null && Parameters.Count > 0)
            {
                for (int i = 0; retVal == null && i < Parameters.Count; i++)
                {
                    if (string.Compare(Parameters[i].Name, varName) == 0)
                    {
                        retVal = Parameters[i];
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same first-match search, over Constants.
        /// </summary>
        public CApLBDataConstant GetConstantByName(string varName)
        {
            CApLBDataConstant retVal = null;
            if (Constants != null && Constants.Count > 0)
            {
                for (int i = 0; retVal == null && i < Constants.Count; i++)
                {
                    if (string.Compare(Constants[i].Name, varName) == 0)
                    {
                        retVal = Constants[i];
                    }
                }
            }
            return retVal;
        }


        // Import status
        public CApLBImportStatusEnum ImportStatus { get; set; }
        /// <summary>
        /// A block counts as imported only when its status is Created or Overwritten; any other
        /// status gives false.
        /// </summary>
        public bool IsImported()
        {
            return ImportStatus == CApLBImportStatusEnum.Created ||
                   ImportStatus == CApLBImportStatusEnum.Overwritten;
        }
        /// <summary>
        /// True only when the block itself is imported but something inside it is not. retVal keeps
        /// the block's own status, while isFullyImported starts from it and is cleared by the first
        /// entry, exit, parameter, constant or body that reports not imported; every later loop and
        /// check is skipped once it is cleared. Example: block Created, all entries imported, one
        /// constant not imported gives retVal true and isFullyImported false, so the result is
        /// true. A block that is not imported returns false whatever its members report.
        /// </summary>
        public bool IsPartiallyImported()
        {
            bool retVal = IsImported();
            bool isFullyImported = retVal;
            if (isFullyImported && Entries != null && Entries.Count > 0)
            {
                for (int i = 0; isFullyImported && i < Entries.Count; i++)
                {
                    if (!Entries[i].IsImported())
                    {
                        isFullyImported = false;
                    }
                }
            }
            if (isFullyImported && Exits != null && Exits.Count > 0)
            {
                for (int i = 0; isFullyImported && i < Exits.Count; i++)
                {
                    if (!Exits[i].IsImported())
                    {
                        isFullyImported = false;
                    }
                }
            }
            if (isFullyImported && Parameters != null && Parameters.Count > 0)
            {
                for (int i = 0; isFullyImported && i < Parameters.Count; i++)
                {
                    if (!Parameters[i].IsImported())
                    {
                        isFullyImported = false;
                    }
                }
            }
            if (isFullyImported && Constants != null && Constants.Count > 0)
            {
                for (int i = 0; isFullyImported && i < Constants.Count; i++)
                {
                    if (!Constants[i].IsImported())
                    {
                        isFullyImported = false;
                    }
                }
            }
            if (isFullyImported && Body != null && !Body.IsImported())
            {
                // Body can be empty. For fully imported, it cannot be false.
                isFullyImported = false;
            }
            return retVal && !isFullyImported;
        }


        /// <summary>
        /// Splits an expression into words: each single-character operator ends the current phrase
        /// and becomes a word of its own, and a space ends the phrase without adding a word. Word
        /// operators such as AND are not split here; they arrive as whole phrases and are matched
        /// later by GetPlcExpression. Null or empty input gives an empty list. Example: "a
        /// AND(b&gt;1)" yields a, AND, (, b, &gt;, 1, ).
        /// </summary>
        private static List<string> ParseExpressionToWords(string expressionString)
        {
            List<string> words = new List<string>();
            if (expressionString != null && expressionString.Length > 0)
            {
                string expressionStr = expressionString;
                int iLast = expressionStr.Length - 1;
                string symbol;
                int i = 0;
                int iFirst = 0;
                // The last phrase is flushed by the operator or space branch, or by the i == iLast
                // branch when the final character is neither. Only the space character separates
                // phrases, so tabs and line breaks stay inside a word.
                while (i <= iLast)
                {
                    // A one-character lookup can only hit the single-character keys. A minus sign
                    // always splits, so "-5" becomes the two words - and 5, never a negative
                    // literal.
                    if (supportedOperators.ContainsKey(symbol = expressionStr[i].ToString()))
                    {
                        // Check if there is an operator, add the phrase until here and the operator.
                        if (i > iFirst)
                        {
                            // Only reached for a non-empty phrase, so adjacent operators or
                            // repeated spaces add no empty words.
                            words.Add(expressionStr.Substring(iFirst, i - iFirst));
                        }
                        // The operator is added after the pending phrase so word order follows the
                        // text; iFirst then starts the next phrase just past it.
                        words.Add(symbol);
                        iFirst = i + 1;
                    }
                    else if (expressionStr[i] == ' ')
                    {
                        // End of phrase, add the phrase.
                        if (i > iFirst)
                        {
                            words.Add(expressionStr.Substring(iFirst, i - iFirst));
                        }
                        iFirst = i + 1;
                    }
                    else if (i == iLast)
                    {
                        // Unknown symbol, end of string, add phrase.
                        words.Add(expressionStr.Substring(iFirst, i - iFirst + 1));
                        iFirst = i;
                    }
                    i++;
                }
            }
            return words;
        }

        /// <summary>
        /// Shared by ParseExpressionToWords and GetPlcExpression and built once by the static
        /// initializer. Keys use the default case-sensitive comparer, so a lower-case and is not an
        /// operator and is tried as a variable name or literal instead.
        /// </summary>
        static private Dictionary<string, TxPlcExpressionOperator> supportedOperators = GetSupportedOperators();
        static private Dictionary<string, TxPlcExpressionOperator> GetSupportedOperators()
        {
            Dictionary<string, TxPlcExpressionOperator> operatorsDict = new Dictionary<string, TxPlcExpressionOperator>();
            operatorsDict["AND"] = TxPlcExpressionOperator.AND;
            operatorsDict["OR"] = TxPlcExpressionOperator.OR;
            operatorsDict["NOT"] = TxPlcExpressionOperator.NOT;
            operatorsDict["XOR"] = TxPlcExpressionOperator.XOR;
            operatorsDict["-"] = TxPlcExpressionOperator.NEG;
            operatorsDict["+"] = TxPlcExpressionOperator.ADD;
            operatorsDict["*"] = TxPlcExpressionOperator.MULTIPLIES;
            operatorsDict["/"] = TxPlcExpressionOperator.DIVIDES;
            operatorsDict[">"] = TxPlcExpressionOperator.GREATER;
            operatorsDict["<"] = TxPlcExpressionOperator.LESS;
            operatorsDict["="] = TxPlcExpressionOperator.EQUAL_TO;
            operatorsDict["("] = TxPlcExpressionOperator.PARENTHESES_OPENING;
            operatorsDict[")"] = TxPlcExpressionOperator.PARENTHESES_CLOSING;

            return operatorsDict;
        }

        /// <summary>
        /// Converts expressionStr word by word into a PLC expression. The first word that cannot be
        /// resolved, whose TryAdd returns false or that throws is stored in failedOperand and null
        /// is returned; otherwise failedOperand stays null and the builder's Expression is
        /// returned. Null or empty input adds nothing to the builder.
        /// </summary>
        public TxPlcExpression GetPlcExpression(string expressionStr, out string failedOperand)
        {
            TxPlcExpressionBuilder plcExpressionBuilder = new TxPlcExpressionBuilder();
            List<string> operandsQueue = ParseExpressionToWords(expressionStr);
            CApLBDataVariable foundVar = null;
            failedOperand = null;

            bool conversionResult = false;
            TxPlcValue plcValue = new TxPlcValue();
            foreach (string operand in operandsQueue)
            {
                conversionResult = false;
                try
                {
                    // The order of tests fixes a word's meaning: operators first, then entries,
                    // parameters and constants by name, and only unmatched words are tried as
                    // literals. A variable whose name equals an operator key is therefore never
                    // reached as a variable.
                    if (conversionResult = supportedOperators.ContainsKey(operand))
                    {
                        conversionResult = plcExpressionBuilder.TryAdd(supportedOperators[operand]);
                    }
                    else if (conversionResult = ((foundVar = GetEntryByName(operand)) != null))
                    {
                        if (foundVar.IsImported())
                        {
                            conversionResult = plcExpressionBuilder.TryAdd(foundVar.CreatedPlcElement as ITxPlcLogicBehaviorEntry);
                        }
                    }
                    else if (conversionResult = ((foundVar = GetParameterByName(operand)) != null))
                    {
                        if (foundVar.IsImported())
                        {
                            conversionResult = plcExpressionBuilder.TryAdd(foundVar.CreatedPlcElement as ITxPlcLogicBehaviorParameter);
                        }
                    }
                    else if (conversionResult = ((foundVar = GetConstantByName(operand)) != null))
                    {
                        if (foundVar.IsImported())
                        {
                            conversionResult = plcExpressionBuilder.TryAdd(foundVar.CreatedPlcElement as ITxPlcLogicBehaviorConstant);
                        }
                    }
                    else if (conversionResult = CApLBDataConstant.ConvertStringValueToPlcValue(operand, TxPlcHardwareType.Bool, out plcValue))
                    {
                        // Literals try Bool, Byte, Word, DWord, Int, DInt and Real in that order,
                        // and the first successful conversion wins. Examples: TRUE becomes Bool; 1
                        // fails Bool and becomes Byte before Word or Int are tried; 1.5 fails
                        // every integer type and becomes Real.
                        conversionResult = plcExpressionBuilder.TryAdd(TxPlcSignalDataType.Bool, plcValue);
                    }
                    else if (conversionResult = CApLBDataConstant.ConvertStringValueToPlcValue(operand, TxPlcHardwareType.Byte, out plcValue))
                    {
                        conversionResult = plcExpressionBuilder.TryAdd(TxPlcSignalDataType.Byte, plcValue);
                    }
                    else if (conversionResult = CApLBDataConstant.ConvertStringValueToPlcValue(operand, TxPlcHardwareType.Word, out plcValue))
                    {
                        conversionResult = plcExpressionBuilder.TryAdd(TxPlcSignalDataType.Word, plcValue);
                    }
                    else if (conversionResult = CApLBDataConstant.ConvertStringValueToPlcValue(operand, TxPlcHardwareType.DWord, out plcValue))
                    {
                        conversionResult = plcExpressionBuilder.TryAdd(TxPlcSignalDataType.DWord, plcValue);
                    }
                    else if (conversionResult = CApLBDataConstant.ConvertStringValueToPlcValue(operand, TxPlcHardwareType.Int, out plcValue))
                    {
                        conversionResult = plcExpressionBuilder.TryAdd(TxPlcSignalDataType.Int, plcValue);
                    }
                    else if (conversionResult = CApLBDataConstant.ConvertStringValueToPlcValue(operand, TxPlcHardwareType.DInt, out plcValue))
                    {
                        conversionResult = plcExpressionBuilder.TryAdd(TxPlcSignalDataType.DInt, plcValue);
                    }
                    else if (conversionResult = CApLBDataConstant.ConvertStringValueToPlcValue(operand, TxPlcHardwareType.Real, out plcValue))
                    {
                        conversionResult = plcExpressionBuilder.TryAdd(TxPlcSignalDataType.Real, plcValue);
                    }
                }
                catch (System.Exception)
                {
                    // Any exception from a lookup, conversion or TryAdd counts as a failed
                    // conversion of this word instead of leaving the method.
                    conversionResult = false;
                }
                if (!conversionResult)
                {
                    failedOperand = operand;
                    // Stops at the first failed word; later words are not examined.
                    break;
                }
            }
            if (failedOperand != null)
            {
                return null;
            }

            return plcExpressionBuilder.Expression;
        }

    }

}
