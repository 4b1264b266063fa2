using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace paravili.Steps
{
    /// <summary>
    /// Converts a text like "value >= 50 &amp;&amp; value &lt; 70 --> Result" into a <see cref="Condition"/>.
    /// Operands are integers or the word value; operators are = &lt;&gt; &lt; &gt; &lt;= &gt;=.
    /// </summary>
    public class StringToConditionConverter
    {
        private const string ResultSeparator = "-->";
        // two-character operators first, so that "<=" is not taken for "<"
        private static readonly string[] Operators = { "<>", "<=", ">=", "=", "<", ">" };

        /// <summary>
        /// Gives null for null, an empty text or a text without "-->".
        /// </summary>
        public Condition ConvertToCondition(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            var separatorIndex = text.IndexOf(ResultSeparator, StringComparison.Ordinal);
            if (separatorIndex < 0)
                return null;
            var comparisons = text.Substring(0, separatorIndex)
                .Split(new[] { "&&" }, StringSplitOptions.None)
                .Where(x => x.Trim().Length > 0)
                .Select(ParseComparison)
                .ToArray();
            var result = new TrueConditionResult(text.Substring(separatorIndex + ResultSeparator.Length).Trim());
            return new Condition(comparisons, result);
        }

        private static Func<int, bool> ParseComparison(string text)
        {
            foreach (var op in Operators)
            {
                var index = text.IndexOf(op, StringComparison.Ordinal);
                if (index < 0)
                    continue;
                var left = ParseOperand(text.Substring(0, index));
                var right = ParseOperand(text.Substring(index + op.Length));
                return value => Compare(op, left(value), right(value));
            }
            throw new FormatException("No comparison operator in '" + text + "'.");
        }

        private static Func<int, int> ParseOperand(string text)
        {
            text = text.Trim();
            if (string.Equals(text, "value", StringComparison.OrdinalIgnoreCase))
                return value => value;
            var number = int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            return value => number;
        }

        private static bool Compare(string op, int left, int right)
        {
            switch (op)
            {
                case "=": return left == right;
                case "<>": return left != right;
                case "<": return left < right;
                case ">": return left > right;
                case "<=": return left <= right;
                default: return left >= right;
            }
        }
    }

    /// <summary>
    /// Comparisons joined by &amp;&amp; (none means always true) and the result they stand for when true.
    /// </summary>
    public class Condition
    {
        private readonly Func<int, bool>[] comparisons;

        public Condition(IEnumerable<Func<int, bool>> comparisons, TrueConditionResult trueConditionResult)
        {
            this.comparisons = comparisons.ToArray();
            TrueConditionResult = trueConditionResult;
        }

        public TrueConditionResult TrueConditionResult { get; private set; }

        public bool IsTrue(int value)
        {
            return comparisons.All(x => x(value));
        }
    }

    public class TrueConditionResult
    {
        public TrueConditionResult(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
