/*
 * Converts spread expressions between token forms: shunting-yard turns infix tokens into a binary
 * tree, a pre-order walk flattens that tree to prefix order, BuildTree reads prefix tokens back
 * into a tree, and PrefixToInfix rebuilds a space-separated infix token list with brackets only
 * where precedence needs them. GetPrecedence is shared by the tree builder and the bracket test.
 * Only the four whole tokens +, -, * and / are operators, and every other non-bracket token is an
 * operand.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// In trees from ParseExpressionByInfix, operator nodes have both children and operand leaves
    /// have none.
    /// </summary>
    public class TreeNode
    {
        public string Value { get; set; }
        public TreeNode Left { get; set; }
        public TreeNode Right { get; set; }
    }

    /// <summary>
    /// 表达式解析
    /// </summary>
    public class ExpressionParse
    {
        /// <summary>
        /// PrefixToInfix joins tokens with this character and splits on it again, and IsNeedBracket
        /// splits on it too, so tokens must never contain a space.
        /// </summary>
        private const char _whiteSpace = ' ';

        #region 表达式解析 infix - prefix

        /// <summary>
        /// Shunting-yard: builds a binary tree from infix tokens. Equal precedence pops first, so
        /// a-b-c groups as (a-b)-c. Unbalanced input throws InvalidOperationException from the
        /// stacks.
        /// </summary>
        public static TreeNode ParseExpressionByInfix(List<string> tokens)
        {
            // Operators and "(" are stored as their first character only.
            Stack<char> operatorStack = new Stack<char>();
            Stack<TreeNode> nodeStack = new Stack<TreeNode>();

            for (var i = 0; i <= tokens.Count - 1; i++)
            {
                var token =  tokens[i].ToString().Trim();
                if (string.IsNullOrEmpty(token))
                {
                    continue;
                }
                if (IsOperator(token))
                {
                    // Pops while the top has equal or higher precedence. For a - b * c, the - (1)
                    // stays under the * (2), and the final loop gives -(a, *(b, c)).
                    while (operatorStack.Count > 0 && GetPrecedence(operatorStack.Peek()) >= GetPrecedence(token[0]))
                    {
                        // The right operand is popped first because it was pushed last.
                        var rightNode = nodeStack.Pop();
                        var leftNode = nodeStack.Pop();
                        var op = operatorStack.Pop();
                        nodeStack.Push(new TreeNode { Value = op.ToString(), Right = rightNode, Left = leftNode });
                    }
                    operatorStack.Push(token[0]);
                }
                else if (token[0] == '(')
                {
                    operatorStack.Push(token[0]);
                }
                else if (token[0] == ')')
                {
                    // Reduces everything back to the nearest "(", which precedence 0 kept on the
                    // stack.
                    while (operatorStack.Count > 0 && operatorStack.Peek() != '(')
                    {
                        var rightNode = nodeStack.Pop();
                        var leftNode = nodeStack.Pop();
                        var op = operatorStack.Pop();
                        nodeStack.Push(new TreeNode { Value = op.ToString(), Right = rightNode, Left = leftNode });
                    }
                    // Drops the matching "(".
                    operatorStack.Pop();
                }
                else
                {
                    // Contract tokens such as "M:IF1706:-1" land here, because IsOperator matches
                    // only the whole token.
                    nodeStack.Push(new TreeNode { Value = token });
                }
            }

            while (operatorStack.Count > 0)
            {
                var rightNode = nodeStack.Pop();
                var leftNode = nodeStack.Pop();
                var op = operatorStack.Pop();
                nodeStack.Push(new TreeNode { Value = op.ToString(), Right = rightNode, Left = leftNode });
            }
            // Throws InvalidOperationException when no operand was seen, e.g. for an empty token
            // list.
            return nodeStack.Pop();
        }

        /// <summary>
        /// The default separator is '|', not the comma GetPrefixRequestArg uses.
        /// </summary>
        public static TreeNode ParseExpressionByPrefix(string prefixExpression, char splitChar = '|')
        {
            // The index is passed by ref so each recursive call consumes tokens in order.
            var tokens = prefixExpression.Split(splitChar);
            var index = 0;
            return BuildTree(tokens, ref index);
        }

        /// <summary>
        /// Pre-order, node then left then right. The tree for a - b * c gives [-, a, *, b, c].
        /// </summary>
        public static void GetPrefixOrder(TreeNode node, List<string> resultList)
        {
            if (node == null)
            {
                return;
            }

            resultList.Add(node.Value);

            GetPrefixOrder(node.Left, resultList);
            GetPrefixOrder(node.Right, resultList);
        }

        /// <summary>
        /// Whole-string comparison, so "-1" is not an operator.
        /// </summary>
        public static bool IsOperator(string c)
        {
            return c == "+" || c == "-" || c == "*" || c == "/";
        }

        public static bool IsBracket(string c)
        {
            return c == "(" || c == ")";
        }

        /// <summary>
        /// Operators take the next two subtrees in order; running out of tokens leaves null
        /// children.
        /// </summary>
        private static TreeNode BuildTree(string[] tokens, ref int index)
        {
            if (index >= tokens.Length)
            {
                return null;
            }
            // Consumes the token before reading children, so the next call sees the left subtree.
            var node = new TreeNode { Value = tokens[index++].ToString() };
            if (IsOperator(node.Value))
            {
                node.Left = BuildTree(tokens, ref index);
                node.Right = BuildTree(tokens, ref index);
            }
            return node;
        }

        /// <summary>
        /// Brackets get 0, so an operator never pops a "(" off the stack.
        /// </summary>
        private static int GetPrecedence(char op)
        {
            switch (op)
            {
                case '+':
                case '-':
                    return 1;
                case '*':
                case '/':
                    return 2;
                default:
                    return 0;
            }
        }

        #endregion

        #region 前中缀互转

        /// <summary>
        /// 前缀表达式转中缀表达式
        /// </summary>
        /// <returns></returns>
        public static List<string> PrefixToInfix(List<string> prefixArr)
        {
            // Reads right to left; the first pop is the left operand, e.g. "-,A,B" gives "A - B".
            var stack = new Stack<string>();
            // Operands are pushed while scanning backwards, so an operator finds its left operand
            // on top.
            for (int i = prefixArr.Count - 1; i >= 0; i--)
            {
                string token = prefixArr[i];
                if (!IsOperator(token))
                {
                    stack.Push(token);
                    continue;
                }

                // operand1 is the left side and operand2 the right.
                string operand1 = stack.Pop();
                string operand2 = stack.Pop();
                // The left side of a / is tested as if under *, so "a + b" is bracketed but "a *
                // b" is not. The right side of a / is tested as a /, so a / ( b * c ) keeps its
                // brackets.
                if (IsNeedBracket(operand1, token == "/" ? "*" : token))
                {
                    operand1 = $"({_whiteSpace}{operand1}{_whiteSpace})";
                }
                if (IsNeedBracket(operand2, token))
                {
                    operand2 = $"({_whiteSpace}{operand2}{_whiteSpace})";
                }

                // Spaces around every token keep later splitting token-by-token.
                string infix = $@"{operand1}{_whiteSpace}{token}{_whiteSpace}{operand2}";
                stack.Push(infix);
            }
            // The last string left on the stack is the whole expression.
            string exp = stack.Pop();
            // Every token is space-separated, brackets included, so splitting on spaces gives one
            // token per list entry.
            return exp.Split(_whiteSpace).ToList();
        }

        /// <summary>
        /// Brackets a sub-expression that holds + or - under * or /, or under a -, and any operator
        /// under a / (PrefixToInfix passes the left side of a / as under a *). Only operators
        /// outside existing brackets count.
        /// </summary>
        private static bool IsNeedBracket(string operand, string oprator)
        {
            // Relies on PrefixToInfix having space-separated every token, brackets included.
            string[] subInfixs = operand.Split(_whiteSpace);
            bool isNeed = false;

            // Quick filter: the depth scan runs only if an operator that could need brackets
            // appears anywhere in the operand.
            if (((oprator == "*" || oprator == "/")
                 && subInfixs.Any(r => IsOperator(r) && GetPrecedence(r[0]) < GetPrecedence('*'))) ||
                (oprator == "-" && subInfixs.Any(r => IsOperator(r) && GetPrecedence(r[0]) == GetPrecedence('-'))) ||
                (oprator == "/" && subInfixs.Any(IsOperator)))
            {
                isNeed = false;
                var depth = 0;
                // Scanning right to left, ")" opens a nesting level and "(" closes it.
                for (int i = subInfixs.Length - 1; i >= 0; i--)
                {
                    if (subInfixs[i] == ")")
                    {
                        depth++;
                    }
                    else if (subInfixs[i] == "(")
                    {
                        depth--;
                    }
                    else if (depth == 0 && IsOperator(subInfixs[i])
                             && (oprator == "/" || GetPrecedence(subInfixs[i][0]) < GetPrecedence('*')))
                    {
                        isNeed = true;
                        break;
                    }
                }
            }
            return isNeed;
        }

        #endregion
    }
}
