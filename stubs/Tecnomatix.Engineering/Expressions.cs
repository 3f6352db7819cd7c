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
    /// <summary>
    /// Builds, evaluates and stores PLC expressions as flat token lists. TxPlcExpressionBuilder
    /// tracks whether an operand is expected next and how deeply parentheses are open, and it
    /// yields an expression only once neither an operand nor a closing parenthesis is missing. Each
    /// read of an expression's Root parses the tokens again into a precedence tree, which is used
    /// to evaluate the expression, to give its type, and to split it into sub-expressions by token
    /// range. Values are read from the active document's simulation player and kept while
    /// EvaluationLock is set. Persistent strings are read back through the same builder, so they
    /// pass the same grammar checks. Function parameters are nested expressions, each made through
    /// TxPlcFunctionParameterData.
    /// </summary>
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

        public int CharValue { get { return Convert.ToInt32(Number); } }

        public long LIntValue { get { return Convert.ToInt64(Number); } }

        public double LRealValue { get { return Number; } }

        public ulong LWordNumericValue { get { return Convert.ToUInt64(Number); } }

        public sbyte SIntValue { get { return Convert.ToSByte(Number); } }

        public uint UDIntValue { get { return Convert.ToUInt32(Number); } }

        public ushort UIntValue { get { return Convert.ToUInt16(Number); } }

        public ulong ULIntValue { get { return Convert.ToUInt64(Number); } }

        public byte USIntValue { get { return Convert.ToByte(Number); } }

        /// <summary>The value as a number; true is 1.</summary>
        internal double Number { get { return m_value is bool ? ((bool)m_value ? 1 : 0) : Convert.ToDouble(m_value); } }

        /// <summary>A value of a number, as a bool when the type is Bool.</summary>
        internal static TxPlcValue Of(double number, TxPlcHardwareType type)
        {
            TxPlcValue value = new TxPlcValue();
            value.m_value = type == TxPlcHardwareType.Bool ? (object)(number != 0) : type == TxPlcHardwareType.Real ? (object)(float)number : number;
            return value;
        }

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

        /// <summary>The state of a latch function call.</summary>
        public bool Latched;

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

    /// <summary>A node of an expression's syntax tree: the token range it covers, whether that range
    /// is wrapped in parentheses, and its operator and operands (none for a single token).</summary>
    internal class TxPlcExpressionNode
    {
        public int Start;
        public int End;
        public bool Parenthesized;
        public TxPlcExpressionToken Operator;
        public List<TxPlcExpressionNode> Operands = new List<TxPlcExpressionNode>();

        private static readonly Dictionary<TxPlcExpressionOperator, int> s_precedence = new Dictionary<TxPlcExpressionOperator, int>
        {
            { TxPlcExpressionOperator.OR, 1 }, { TxPlcExpressionOperator.XOR, 2 }, { TxPlcExpressionOperator.AND, 3 },
            { TxPlcExpressionOperator.EQUAL_TO, 4 }, { TxPlcExpressionOperator.GREATER, 4 }, { TxPlcExpressionOperator.LESS, 4 },
            { TxPlcExpressionOperator.ADD, 5 }, { TxPlcExpressionOperator.NEG, 5 },
            { TxPlcExpressionOperator.MULTIPLIES, 6 }, { TxPlcExpressionOperator.DIVIDES, 6 }
        };

        /// <summary>Parses the tokens (a complete expression) by operator precedence.</summary>
        public static TxPlcExpressionNode Parse(List<TxPlcExpressionToken> tokens)
        {
            int position = 0;
            return tokens.Count == 0 ? null : ParseBinary(tokens, ref position, 1);
        }

        private static TxPlcExpressionNode ParseBinary(List<TxPlcExpressionToken> tokens, ref int position, int minimum)
        {
            TxPlcExpressionNode left = ParseUnary(tokens, ref position);
            int precedence;
            while (position < tokens.Count && tokens[position].Kind == TxPlcExpressionTokenKind.Operator
                && s_precedence.TryGetValue(tokens[position].Operator, out precedence) && precedence >= minimum)
            {
                TxPlcExpressionToken op = tokens[position++];
                TxPlcExpressionNode right = ParseBinary(tokens, ref position, precedence + 1);
                left = new TxPlcExpressionNode { Start = left.Start, End = right.End, Operator = op, Operands = { left, right } };
            }
            return left;
        }

        private static TxPlcExpressionNode ParseUnary(List<TxPlcExpressionToken> tokens, ref int position)
        {
            TxPlcExpressionToken token = tokens[position];
            int start = position++;
            if (token.Kind != TxPlcExpressionTokenKind.Operator)
            {
                return new TxPlcExpressionNode { Start = start, End = position };
            }
            if (token.Operator == TxPlcExpressionOperator.PARENTHESES_OPENING)
            {
                TxPlcExpressionNode inner = ParseBinary(tokens, ref position, 1);
                position++;
                if (inner.Parenthesized)
                {
                    inner = new TxPlcExpressionNode { Operands = { inner } };
                }
                inner.Start = start;
                inner.End = position;
                inner.Parenthesized = true;
                return inner;
            }
            TxPlcExpressionNode operand = ParseUnary(tokens, ref position);
            return new TxPlcExpressionNode { Start = start, End = operand.End, Operator = token, Operands = { operand } };
        }
    }

    /// <summary>A PLC expression: a checked list of tokens.</summary>
    public class TxPlcExpression : ITxExpression
    {
        private TxPlcValue m_value;

        internal TxPlcExpression(IEnumerable<TxPlcExpressionToken> tokens)
        {
            Tokens = tokens.ToList();
        }

        internal List<TxPlcExpressionToken> Tokens { get; private set; }

        public string ExpressionString { get { return ToString(); } }

        /// <summary>While set, the value read last is read again; reading the value sets it.</summary>
        public bool EvaluationLock { get; set; }

        internal TxPlcExpressionNode Root { get { return TxPlcExpressionNode.Parse(Tokens); } }

        /// <summary>The expression of the tokens that a node of its tree covers.</summary>
        internal TxPlcExpression Part(TxPlcExpressionNode node)
        {
            return new TxPlcExpression(Tokens.GetRange(node.Start, node.End - node.Start));
        }

        /// <summary>The value at the simulation player's current time.</summary>
        internal TxPlcValue Value
        {
            get
            {
                if (!EvaluationLock || m_value == null)
                {
                    TxPlcExpressionNode root = Root;
                    m_value = root == null ? new TxPlcValue() : TxPlcValue.Of(Evaluate(root, false), TypeOf(root));
                    EvaluationLock = true;
                }
                return m_value;
            }
        }

        /// <summary>The hardware type of the node's value: comparisons and logic give Bool, arithmetic
        /// gives Real when an operand is Real and else the type of its first operand.</summary>
        internal TxPlcHardwareType TypeOf(TxPlcExpressionNode node)
        {
            if (node.Operator == null && node.Operands.Count == 1)
            {
                return TypeOf(node.Operands[0]);
            }
            if (node.Operator == null)
            {
                TxPlcExpressionToken token = Tokens[node.Start];
                switch (token.Kind)
                {
                    case TxPlcExpressionTokenKind.Operand:
                        ITxPlcSignal signal = token.Object as ITxPlcSignal;
                        return signal != null ? (TxPlcHardwareType)(int)signal.DataType : ((ITxPlcLogicBehaviorElement)token.Object).HardwareType;
                    case TxPlcExpressionTokenKind.Value:
                        return (TxPlcHardwareType)(int)token.ValueType;
                    default:
                        return TxPlcHardwareType.Bool;
                }
            }
            switch (node.Operator.Operator)
            {
                case TxPlcExpressionOperator.ADD:
                case TxPlcExpressionOperator.MULTIPLIES:
                case TxPlcExpressionOperator.DIVIDES:
                case TxPlcExpressionOperator.NEG:
                    return node.Operands.Any(o => TypeOf(o) == TxPlcHardwareType.Real) ? TxPlcHardwareType.Real : TypeOf(node.Operands[0]);
                default:
                    return TxPlcHardwareType.Bool;
            }
        }

        /// <summary>The node's value as a number (true is 1), now or at the previous significant time.</summary>
        private double Evaluate(TxPlcExpressionNode node, bool previous)
        {
            if (node.Operator == null)
            {
                return node.Operands.Count == 1 ? Evaluate(node.Operands[0], previous) : EvaluateToken(Tokens[node.Start], previous);
            }
            double first = Evaluate(node.Operands[0], previous);
            if (node.Operands.Count == 1)
            {
                return node.Operator.Operator == TxPlcExpressionOperator.NOT ? (first == 0 ? 1 : 0) : -first;
            }
            double second = Evaluate(node.Operands[1], previous);
            switch (node.Operator.Operator)
            {
                case TxPlcExpressionOperator.AND: return first != 0 && second != 0 ? 1 : 0;
                case TxPlcExpressionOperator.OR: return first != 0 || second != 0 ? 1 : 0;
                case TxPlcExpressionOperator.XOR: return (first != 0) != (second != 0) ? 1 : 0;
                case TxPlcExpressionOperator.EQUAL_TO: return first == second ? 1 : 0;
                case TxPlcExpressionOperator.GREATER: return first > second ? 1 : 0;
                case TxPlcExpressionOperator.LESS: return first < second ? 1 : 0;
                case TxPlcExpressionOperator.ADD: return first + second;
                case TxPlcExpressionOperator.NEG: return first - second;
                case TxPlcExpressionOperator.MULTIPLIES: return first * second;
                default: return first / second;
            }
        }

        /// <summary>A signal or LB element reads the simulation player; a value or an LB constant is its own value; the functions
        /// detect a rising edge, negate, or latch (set or reset first) in the call's own state.</summary>
        private double EvaluateToken(TxPlcExpressionToken token, bool previous)
        {
            TxSimulationPlayer player = TxApplication.ActiveDocument.SimulationPlayer;
            switch (token.Kind)
            {
                case TxPlcExpressionTokenKind.Operand:
                    TxPlcLogicBehaviorConstant constant = token.Object as TxPlcLogicBehaviorConstant;
                    return (constant != null ? constant.Value : player.GetValue(token.Object, previous)).Number;
                case TxPlcExpressionTokenKind.Value:
                    return token.Value.Number;
                case TxPlcExpressionTokenKind.Function:
                    double[] values = token.Parameters.Select(p => p.Evaluate(p.Root, previous)).ToArray();
                    switch (token.Name == null ? token.FunctionType : (TxPlcExpressionFunctionType)(-1))
                    {
                        case TxPlcExpressionFunctionType.EdgeDetection:
                            return values[0] != 0 && token.Parameters[0].Evaluate(token.Parameters[0].Root, true) == 0 ? 1 : 0;
                        case TxPlcExpressionFunctionType.Negation:
                            return values[0] == 0 ? 1 : 0;
                        case TxPlcExpressionFunctionType.LatchSet:
                            token.Latched = values[0] != 0 || (values[1] == 0 && token.Latched);
                            return token.Latched ? 1 : 0;
                        case TxPlcExpressionFunctionType.LatchReset:
                            token.Latched = values[1] == 0 && (values[0] != 0 || token.Latched);
                            return token.Latched ? 1 : 0;
                        default:
                            return 0;
                    }
                default:
                    return 0;
            }
        }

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

        public static bool IsFunction(this TxPlcExpression expression)
        {
            return expression.Tokens.Count == 1 && expression.Tokens[0].Kind == TxPlcExpressionTokenKind.Function;
        }

        public static List<ITxExpression> GetFunctionParameters(this TxPlcExpression expression)
        {
            return expression.IsFunction() ? expression.Tokens[0].Parameters.Cast<ITxExpression>().ToList() : new List<ITxExpression>();
        }

        /// <summary>The operands of the expression's outermost operator (inside its parentheses); none
        /// for a single operand, value or function call.</summary>
        public static List<ITxExpression> GetChildrenFromExpression(this TxPlcExpression expression)
        {
            TxPlcExpressionNode root = expression.Root;
            return root == null ? new List<ITxExpression>() : root.Operands.Select(o => (ITxExpression)expression.Part(o)).ToList();
        }

        public static bool GetHasParethsFromExpression(this TxPlcExpression expression)
        {
            TxPlcExpressionNode root = expression.Root;
            return root != null && root.Parenthesized;
        }

        public static TxPlcHardwareType GetValueTypeFromExpression(this TxPlcExpression expression)
        {
            TxPlcExpressionNode root = expression.Root;
            return root == null ? TxPlcHardwareType.Bool : expression.TypeOf(root);
        }

        public static TxPlcValue GetValueFromExpression(this TxPlcExpression expression)
        {
            return expression.Value;
        }

        /// <summary>The kind of a single-token expression: PcmExprSignal, PcmExprLBEntry, PcmExprLBExit,
        /// PcmExprLBAction, PcmExprLBInternalParam, PcmExprLBInternalConst, PcmExprConst, PcmExprFunction;
        /// PcmExprOperator for the rest.</summary>
        public static string GetTypeNameFromExpression(this TxPlcExpression expression)
        {
            TxPlcExpressionToken token = expression.Tokens.Count == 1 ? expression.Tokens[0] : null;
            if (token == null)
            {
                return "PcmExprOperator";
            }
            switch (token.Kind)
            {
                case TxPlcExpressionTokenKind.Operand:
                    return token.Object is ITxPlcSignal ? "PcmExprSignal" : token.Object is ITxPlcLogicBehaviorEntry ? "PcmExprLBEntry"
                        : token.Object is ITxPlcLogicBehaviorExit ? "PcmExprLBExit" : token.Object is ITxPlcLogicBehaviorAction ? "PcmExprLBAction"
                        : token.Object is ITxPlcLogicBehaviorConstant ? "PcmExprLBInternalConst" : "PcmExprLBInternalParam";
                case TxPlcExpressionTokenKind.Function:
                    return "PcmExprFunction";
                default:
                    return "PcmExprConst";
            }
        }

        /// <summary>The function's name, the outermost operator, or the single token's text.</summary>
        public static string GetNameFromExpression(this TxPlcExpression expression)
        {
            TxPlcExpressionNode root = expression.Root;
            if (expression.IsFunction())
            {
                return expression.Tokens[0].Name ?? expression.Tokens[0].FunctionType.ToString();
            }
            return root == null ? "" : (root.Operator ?? expression.Tokens[root.Start]).Text;
        }

        /// <summary>The elements of the logic behaviour that the expression reads, each once.</summary>
        public static List<ITxPlcLogicBehaviorElement> GetLogicBehaviorElementsFromExpression(this TxPlcExpression expression, TxPlcLogicBehavior logicBehavior)
        {
            return expression.AllTokens.Select(t => t.Object).OfType<ITxPlcLogicBehaviorElement>()
                .Where(e => e.Collection == logicBehavior).Distinct().ToList();
        }
    }
}
