// Stand-in for the host application's PLC expression API (Tecnomatix.Engineering,
// EngineeringInternalExtension.TxPlcExpressionEx); not the product's code.
// An expression is a list of tokens: operators, operands (signals and logic-behaviour elements),
// values, placeholders and function calls whose parameters are expressions. The builder accepts a
// token only where the grammar allows it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace Tecnomatix.Engineering
{
    public interface ITxExpression
    {
    }

    /// <summary>The operators, in the order of their indexes. "-" (NEG) negates an operand, or
    /// subtracts when it follows one. The special brackets of a function call are the parentheses.</summary>
    public enum TxPlcExpressionOperator
    {
        AND,
        OR,
        NOT,
        XOR,
        NEG,
        ADD,
        MULTIPLIES,
        DIVIDES,
        GREATER,
        LESS,
        EQUAL_TO,
        PARENTHESES_OPENING,
        PARENTHESES_CLOSING,
        OpenSpecial = PARENTHESES_OPENING,
        CloseSpecial = PARENTHESES_CLOSING
    }

    /// <summary>The built-in functions: the first two take one parameter, the latches two.</summary>
    public enum TxPlcExpressionFunctionType
    {
        EdgeDetection,
        Negation,
        LatchSet,
        LatchReset
    }

    /// <summary>A PLC value of one of the signal data types.</summary>
    public class TxPlcValue
    {
        private object m_value = false;

        public bool BooleanValue { get { return Convert.ToBoolean(m_value); } set { m_value = value; } }

        public ushort ByteValue { get { return Convert.ToUInt16(m_value); } set { m_value = value; } }

        public ushort WordValue { get { return Convert.ToUInt16(m_value); } set { m_value = value; } }

        public uint DWordValue { get { return Convert.ToUInt32(m_value); } set { m_value = value; } }

        public short IntValue { get { return Convert.ToInt16(m_value); } set { m_value = value; } }

        public int DIntValue { get { return Convert.ToInt32(m_value); } set { m_value = value; } }

        public float RealValue { get { return Convert.ToSingle(m_value); } set { m_value = value; } }

        /// <summary>The value as the type that holds the hardware type.</summary>
        public object GetValueByType(TxPlcHardwareType type)
        {
            switch (type)
            {
                case TxPlcHardwareType.Bool:
                    return BooleanValue;
                case TxPlcHardwareType.Byte:
                    return ByteValue;
                case TxPlcHardwareType.Word:
                    return WordValue;
                case TxPlcHardwareType.DWord:
                    return DWordValue;
                case TxPlcHardwareType.Int:
                    return IntValue;
                case TxPlcHardwareType.DInt:
                    return DIntValue;
                case TxPlcHardwareType.Real:
                    return RealValue;
                default:
                    return m_value;
            }
        }

        /// <summary>TRUE or FALSE, a number, or a real number with a decimal point.</summary>
        public override string ToString()
        {
            if (m_value is bool)
            {
                return (bool)m_value ? "TRUE" : "FALSE";
            }
            if (m_value is float)
            {
                return ((float)m_value).ToString("0.0##########", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(m_value, CultureInfo.InvariantCulture);
        }
    }

    internal enum TxPlcExpressionTokenKind
    {
        Operator,
        Operand,
        Value,
        PlaceHolder,
        Function
    }

    /// <summary>One token of an expression.</summary>
    internal class TxPlcExpressionToken
    {
        internal static readonly string[] OperatorTexts = { "AND", "OR", "NOT", "XOR", "-", "+", "*", "/", ">", "<", "=", "(", ")" };

        public TxPlcExpressionTokenKind Kind;
        public TxPlcExpressionOperator Operator;
        public ITxObject Object;
        public string Name;
        public TxPlcSignalDataType ValueType;
        public TxPlcValue Value;
        public TxPlcExpressionFunctionType FunctionType;
        public List<TxPlcExpression> Parameters;

        /// <summary>The token as the user reads it; operands whose names would split are quoted.</summary>
        public string Text
        {
            get
            {
                switch (Kind)
                {
                    case TxPlcExpressionTokenKind.Operator:
                        return OperatorTexts[(int)Operator];
                    case TxPlcExpressionTokenKind.Operand:
                        string name = Object.Name;
                        return name.Any(c => char.IsWhiteSpace(c) || c == ',' || OperatorTexts.Contains(c.ToString())) ? "\"" + name + "\"" : name;
                    case TxPlcExpressionTokenKind.Value:
                        return Value.ToString();
                    case TxPlcExpressionTokenKind.PlaceHolder:
                        return Name;
                    default:
                        return (Name ?? FunctionType.ToString()) + "(" + string.Join(", ", Parameters.Select(p => p.ToString())) + ")";
                }
            }
        }

        /// <summary>The token in the persistent form: operands by id, texts escaped.</summary>
        public string Persistent
        {
            get
            {
                switch (Kind)
                {
                    case TxPlcExpressionTokenKind.Operator:
                        return "o:" + (int)Operator;
                    case TxPlcExpressionTokenKind.Operand:
                        return "s:" + Uri.EscapeDataString(Object.Id);
                    case TxPlcExpressionTokenKind.Value:
                        return "v:" + (int)ValueType + ":" + Uri.EscapeDataString(Value.ToString());
                    case TxPlcExpressionTokenKind.PlaceHolder:
                        return "p:" + Uri.EscapeDataString(Name);
                    default:
                        return "f:" + (Name != null ? "u" + Uri.EscapeDataString(Name) : ((int)FunctionType).ToString()) + " "
                            + string.Join(" | ", Parameters.Select(p => p.PersistentString)) + " ]";
                }
            }
        }
    }

    /// <summary>A PLC expression: a checked list of tokens.</summary>
    public class TxPlcExpression : ITxExpression
    {
        internal TxPlcExpression(IEnumerable<TxPlcExpressionToken> tokens)
        {
            Tokens = tokens.ToList();
        }

        internal List<TxPlcExpressionToken> Tokens { get; private set; }

        /// <summary>Every token, those inside function parameters included.</summary>
        internal IEnumerable<TxPlcExpressionToken> AllTokens
        {
            get
            {
                return Tokens.SelectMany(t => t.Kind == TxPlcExpressionTokenKind.Function
                    ? new[] { t }.Concat(t.Parameters.SelectMany(p => p.AllTokens)) : new[] { t });
            }
        }

        internal string PersistentString
        {
            get { return string.Join(" ", Tokens.Select(t => t.Persistent)); }
        }

        /// <summary>The same expression over the elements of the same names in another logic behaviour.</summary>
        internal TxPlcExpression CopyTo(TxPlcLogicBehavior target)
        {
            return new TxPlcExpression(Tokens.Select(t => new TxPlcExpressionToken
            {
                Kind = t.Kind,
                Operator = t.Operator,
                Object = t.Object is ITxPlcLogicBehaviorElement ? target.FindElement(t.Object.Name) : t.Object,
                Name = t.Name,
                ValueType = t.ValueType,
                Value = t.Value,
                FunctionType = t.FunctionType,
                Parameters = t.Parameters?.Select(p => p.CopyTo(target)).ToList()
            }));
        }

        /// <summary>The text: tokens apart by a space, none inside parentheses.</summary>
        public override string ToString()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            TxPlcExpressionToken previous = null;
            foreach (TxPlcExpressionToken token in Tokens)
            {
                bool opening = previous != null && previous.Kind == TxPlcExpressionTokenKind.Operator && previous.Operator == TxPlcExpressionOperator.PARENTHESES_OPENING;
                bool closing = token.Kind == TxPlcExpressionTokenKind.Operator && token.Operator == TxPlcExpressionOperator.PARENTHESES_CLOSING;
                if (previous != null && !opening && !closing)
                {
                    text.Append(' ');
                }
                text.Append(token.Text);
                previous = token;
            }
            return text.ToString();
        }
    }

    /// <summary>Builds an expression token by token. TryAdd adds a token where the grammar allows
    /// it and says whether it did; Add does the same and throws where it may not.</summary>
    public class TxPlcExpressionBuilder
    {
        private readonly List<TxPlcExpressionToken> m_tokens = new List<TxPlcExpressionToken>();
        private bool m_expectOperand = true;
        private int m_depth;

        /// <summary>The expression built so far; null while it is incomplete (an operand or a
        /// closing parenthesis is missing).</summary>
        public TxPlcExpression Expression
        {
            get { return m_tokens.Count > 0 && (m_expectOperand || m_depth != 0) ? null : new TxPlcExpression(m_tokens); }
        }

        public bool TryAdd(TxPlcExpressionOperator op)
        {
            bool allowed;
            switch (op)
            {
                case TxPlcExpressionOperator.PARENTHESES_OPENING:
                    allowed = m_expectOperand;
                    break;
                case TxPlcExpressionOperator.PARENTHESES_CLOSING:
                    allowed = !m_expectOperand && m_depth > 0;
                    break;
                case TxPlcExpressionOperator.NOT:
                case TxPlcExpressionOperator.NEG:
                    allowed = m_expectOperand || op == TxPlcExpressionOperator.NEG;
                    break;
                default:
                    allowed = !m_expectOperand;
                    break;
            }
            if (allowed)
            {
                m_depth += op == TxPlcExpressionOperator.PARENTHESES_OPENING ? 1 : op == TxPlcExpressionOperator.PARENTHESES_CLOSING ? -1 : 0;
                m_expectOperand = op != TxPlcExpressionOperator.PARENTHESES_CLOSING;
                m_tokens.Add(new TxPlcExpressionToken { Kind = TxPlcExpressionTokenKind.Operator, Operator = op });
            }
            return allowed;
        }

        public bool TryAdd(ITxPlcSignal signal)
        {
            return TryAddOperand(signal);
        }

        public bool TryAdd(ITxPlcLogicBehaviorEntry entry)
        {
            return TryAddOperand(entry);
        }

        public bool TryAdd(ITxPlcLogicBehaviorParameter parameter)
        {
            return TryAddOperand(parameter);
        }

        public bool TryAdd(ITxPlcLogicBehaviorConstant constant)
        {
            return TryAddOperand(constant);
        }

        public bool TryAdd(TxPlcSignalDataType type, TxPlcValue value)
        {
            return TryAddToken(new TxPlcExpressionToken { Kind = TxPlcExpressionTokenKind.Value, ValueType = type, Value = value });
        }

        /// <summary>A placeholder operand: a name that stands for no object.</summary>
        public bool TryAdd(string placeHolderName)
        {
            return !string.IsNullOrEmpty(placeHolderName)
                && TryAddToken(new TxPlcExpressionToken { Kind = TxPlcExpressionTokenKind.PlaceHolder, Name = placeHolderName });
        }

        /// <summary>A built-in function with its <see cref="TxPlcFunctionParameterData"/> parameters.</summary>
        public bool TryAdd(TxPlcExpressionFunctionType function, ArrayList parameters)
        {
            int count = function == TxPlcExpressionFunctionType.LatchSet || function == TxPlcExpressionFunctionType.LatchReset ? 2 : 1;
            return parameters.Count == count && parameters.Cast<TxPlcFunctionParameterData>().All(p => p.Expression != null)
                && TryAddToken(new TxPlcExpressionToken
                {
                    Kind = TxPlcExpressionTokenKind.Function,
                    FunctionType = function,
                    Parameters = parameters.Cast<TxPlcFunctionParameterData>().Select(p => p.Expression).ToList()
                });
        }

        /// <summary>A user function; the stand-in host has none installed, so none is accepted.</summary>
        public bool TryAdd(string userFunctionName, ArrayList parameters)
        {
            return false;
        }

        public void Add(TxPlcExpressionOperator op)
        {
            Check(TryAdd(op));
        }

        public void Add(ITxPlcSignal signal)
        {
            Check(TryAdd(signal));
        }

        public void Add(ITxPlcLogicBehaviorEntry entry)
        {
            Check(TryAdd(entry));
        }

        public void Add(ITxPlcLogicBehaviorParameter parameter)
        {
            Check(TryAdd(parameter));
        }

        public void Add(ITxPlcLogicBehaviorConstant constant)
        {
            Check(TryAdd(constant));
        }

        public void Add(TxPlcSignalDataType type, TxPlcValue value)
        {
            Check(TryAdd(type, value));
        }

        private static void Check(bool added)
        {
            if (!added)
            {
                throw new TxException("The element cannot be added to the expression here.");
            }
        }

        private bool TryAddOperand(ITxObject operand)
        {
            return operand != null && TryAddToken(new TxPlcExpressionToken { Kind = TxPlcExpressionTokenKind.Operand, Object = operand });
        }

        internal bool TryAddToken(TxPlcExpressionToken token)
        {
            if (!m_expectOperand)
            {
                return false;
            }
            m_expectOperand = false;
            m_tokens.Add(token);
            return true;
        }
    }

    /// <summary>One parameter of a function call: it becomes an expression of its own.</summary>
    public class TxPlcFunctionParameterData
    {
        internal TxPlcExpression Expression { get; private set; }

        public void SetAsFunction(int functionType, ArrayList parameters)
        {
            Build(b => b.TryAdd((TxPlcExpressionFunctionType)functionType, parameters));
        }

        public void SetAsFunction(string userFunctionName, ArrayList parameters)
        {
            Build(b => b.TryAdd(userFunctionName, parameters));
        }

        public void SetAsValue(TxPlcSignalDataType type, TxPlcValue value)
        {
            Build(b => b.TryAdd(type, value));
        }

        public void SetAsPlaceHolder(string name)
        {
            Build(b => b.TryAdd(name));
        }

        public void SetAsSignal(ITxPlcSignal signal)
        {
            Build(b => b.TryAdd(signal));
        }

        public void SetAsEntry(ITxPlcLogicBehaviorEntry entry)
        {
            Build(b => b.TryAdd(entry));
        }

        public void SetAsParameter(ITxPlcLogicBehaviorParameter parameter)
        {
            Build(b => b.TryAdd(parameter));
        }

        public void SetAsConstant(ITxPlcLogicBehaviorConstant constant)
        {
            Build(b => b.TryAdd(constant));
        }

        public void SetAsExpression(ITxExpression expression)
        {
            Expression = expression as TxPlcExpression;
        }

        private void Build(Func<TxPlcExpressionBuilder, bool> add)
        {
            TxPlcExpressionBuilder builder = new TxPlcExpressionBuilder();
            Expression = add(builder) ? builder.Expression : null;
        }
    }
}

namespace Tecnomatix.Engineering.PrivateImplementationDetails
{
    /// <summary>The user-function modules installed in the host. The stand-in host has none.</summary>
    public class TxLogicBehaviorUserFunctionUtilities
    {
        private static readonly TxLogicBehaviorUserFunctionUtilities s_instance = new TxLogicBehaviorUserFunctionUtilities();

        public static TxLogicBehaviorUserFunctionUtilities GetInstance()
        {
            return s_instance;
        }

        public void GetInstalledUserFunctionModulesNames(ref object names)
        {
            names = new ArrayList();
        }

        public void GetUserFunctionParametersNum(string name, ref object count)
        {
            count = 0;
        }

        public void GetUserFunctionParametersNames(string name, ref object names)
        {
            names = new ArrayList();
        }

        public void GetUserFunctionParametersTypes(string name, ref object types)
        {
            types = new ArrayList();
        }

        public string GetUserFunctionDescription(string name)
        {
            return "";
        }

        public string GetUserFunctionCategory(string name)
        {
            return "";
        }
    }
}

namespace EngineeringInternalExtension
{
    /// <summary>Persistent strings and structure queries of expressions.</summary>
    public static class TxPlcExpressionEx
    {
        /// <summary>The expression in a form that names its operands by id.</summary>
        public static string GetPersistentStringFromExpression(this ITxExpression expression)
        {
            return ((TxPlcExpression)expression).PersistentString;
        }

        /// <summary>The expression that a persistent string holds; null when an operand it names
        /// is no longer in the study or the string is not one.</summary>
        public static TxPlcExpression GetExpressionFromPersistentString(string persistentString)
        {
            Queue<string> tokens = new Queue<string>((persistentString ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            try
            {
                TxPlcExpression expression = Parse(tokens);
                return tokens.Count == 0 ? expression : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static TxPlcExpression Parse(Queue<string> tokens)
        {
            TxPlcExpressionBuilder builder = new TxPlcExpressionBuilder();
            while (tokens.Count > 0 && tokens.Peek() != "|" && tokens.Peek() != "]")
            {
                string[] parts = tokens.Dequeue().Split(new[] { ':' }, 3);
                string text = Uri.UnescapeDataString(parts[parts.Length - 1]);
                TxPlcExpressionToken token = new TxPlcExpressionToken();
                switch (parts[0])
                {
                    case "o":
                        if (!builder.TryAdd((TxPlcExpressionOperator)int.Parse(text)))
                        {
                            throw new FormatException();
                        }
                        continue;
                    case "s":
                        token.Kind = TxPlcExpressionTokenKind.Operand;
                        token.Object = TxApplication.ActiveDocument.GetObjectById(text) ?? throw new FormatException();
                        break;
                    case "v":
                        token.Kind = TxPlcExpressionTokenKind.Value;
                        token.ValueType = (TxPlcSignalDataType)int.Parse(parts[1]);
                        token.Value = ParseValue(text);
                        break;
                    case "p":
                        token.Kind = TxPlcExpressionTokenKind.PlaceHolder;
                        token.Name = text;
                        break;
                    case "f":
                        token.Kind = TxPlcExpressionTokenKind.Function;
                        if (text.StartsWith("u"))
                        {
                            token.Name = Uri.UnescapeDataString(text.Substring(1));
                        }
                        else
                        {
                            token.FunctionType = (TxPlcExpressionFunctionType)int.Parse(text);
                        }
                        token.Parameters = new List<TxPlcExpression> { Parse(tokens) ?? throw new FormatException() };
                        while (tokens.Count > 0 && tokens.Dequeue() == "|")
                        {
                            token.Parameters.Add(Parse(tokens) ?? throw new FormatException());
                        }
                        break;
                    default:
                        throw new FormatException();
                }
                if (!builder.TryAddToken(token))
                {
                    throw new FormatException();
                }
            }
            return builder.Expression;
        }

        private static TxPlcValue ParseValue(string text)
        {
            TxPlcValue value = new TxPlcValue();
            if (text == "TRUE" || text == "FALSE")
            {
                value.BooleanValue = text == "TRUE";
            }
            else if (text.Contains("."))
            {
                value.RealValue = float.Parse(text, CultureInfo.InvariantCulture);
            }
            else
            {
                value.DIntValue = int.Parse(text, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>The signals the expression reads, each once.</summary>
        public static TxObjectList GetSignalsFromExpression(this ITxExpression expression)
        {
            return new TxObjectList(((TxPlcExpression)expression).AllTokens.Select(t => t.Object).OfType<ITxPlcSignal>().Distinct());
        }

        /// <summary>The elements of the logic behaviour that the expression reads, each once.</summary>
        public static IEnumerable<ITxPlcLogicBehaviorElement> GetLogicBehaviorElementsFromExpression(this TxPlcExpression expression, TxPlcLogicBehavior logicBehavior)
        {
            return expression.AllTokens.Select(t => t.Object).OfType<ITxPlcLogicBehaviorElement>()
                .Where(e => e.Collection == logicBehavior).Distinct().ToList();
        }
    }
}
