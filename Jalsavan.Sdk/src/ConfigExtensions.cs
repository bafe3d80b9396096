/*
 * Turns text into Base64 of its UTF-8 bytes and back, and turns lambdas such as x => x.A.B into a
 * dotted path, a compiled getter, a reflection-based setter or a PropertyInfo. The expression
 * methods share one unwrapping rule: a member access is used directly, and a unary node such as a
 * conversion is stripped once to reach the member inside. Nothing is cached, so each call inspects
 * or compiles the expression again.
 */
using Flight.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Jalsavan.Sdk
{
    public class Base64ContentCrypto : IContentCrypto
    {
        /// <summary>
        /// 加密内容
        /// </summary>
        public string Encrypt(string content)
        {
            // Null and empty strings come back unchanged in both directions, so Encrypt(null) is
            // null and Encrypt("") is "".
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            // Example: "ab" becomes the bytes 0x61 0x62 and then "YWI="; Decrypt reverses this
            // exactly.
            byte[] bytes = Encoding.UTF8.GetBytes(content);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// 解密内容
        /// </summary>
        public string Decrypt(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            // Input that is not valid Base64 makes Convert.FromBase64String throw FormatException,
            // and nothing here catches it.
            byte[] bytes = Convert.FromBase64String(content);
            return Encoding.UTF8.GetString(bytes);
        }
    }

    public static class ExpressionHelper
    {
        // 解析表达式获取属性路径
        public static string GetPropertyPath<T, TValue>(Expression<Func<T, TValue>> expression)
        {
            // Returns the member chain from the parameter outward, e.g. x => x.Order.Price gives
            // "Order.Price". A null result means the lambda returns its parameter itself, and any
            // other body shape throws ArgumentException.
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            // 获取表达式主体
            var body = expression.Body as MemberExpression;
            if (body != null)
            {
                return BuildPropertyPath(body);
            }

            // 处理可空类型情况
            var unaryExpression = expression.Body as UnaryExpression;
            // A conversion around the member, as in x => (object)x.Count or a nullable cast, is a
            // UnaryExpression whose operand holds the real member access.
            if (unaryExpression != null)
            {
                var operandExpression = unaryExpression.Operand as MemberExpression;
                if (operandExpression != null)
                {
                    return BuildPropertyPath(operandExpression);
                }
            }

            // 根对象访问 (x => x)
            if (expression.Body is ParameterExpression)
            {
                return null; // 表示整个对象
            }

            throw new ArgumentException(
                $"Invalid property expression. Expected member access, got: {expression.Body.GetType().Name}",
                nameof(expression));
        }

        // 递归构建属性路径
        private static string BuildPropertyPath(MemberExpression memberExpr)
        {
            // The walk goes from the outermost member inward, so names arrive last-first, and a
            // stack enumerates in pop order to restore root-first order. For x.A.B, "B" then "A"
            // are pushed and Join yields "A.B".
            var parts = new Stack<string>();

            Expression current = memberExpr;
            // The loop stops at the first node that is not a member access, such as the parameter,
            // a method call or a constant, so only the trailing chain of member names is kept.
            while (current is MemberExpression me)
            {
                parts.Push(me.Member.Name);
                current = me.Expression;
            }

            return string.Join(".", parts);
        }

        /// <summary>
        /// 将表达式编译为属性获取函数
        /// </summary>
        public static Func<T, TValue> CompileGetter<T, TValue>(
            Expression<Func<T, TValue>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            // Compile builds a new delegate on every call, so callers that read often should keep
            // the returned function.
            return expression.Compile();
        }

        /// <summary>
        /// 创建属性设置函数
        /// </summary>
        public static Action<T, TValue> CreateSetter<T, TValue>(
            Expression<Func<T, TValue>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            // 获取属性表达式
            MemberExpression memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                // 处理可空类型情况
                var unaryExpression = expression.Body as UnaryExpression;
                if (unaryExpression != null)
                {
                    memberExpression = unaryExpression.Operand as MemberExpression;
                }
            }

            if (memberExpression == null)
            {
                throw new ArgumentException(
                    "Expression must be a member access",
                    nameof(expression));
            }

            // 获取属性信息
            var memberInfo = memberExpression.Member;
            // Fields are member accesses too, but they are rejected here because only a
            // PropertyInfo is set below.
            var property = memberInfo as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException(
                    "Expression must be a property access",
                    nameof(expression));
            }

            // 创建设置函数
            // The property is set on the object that owns it, which for x => x.A.B is x.A.
            var ownerExpression = memberExpression.Expression;
            // A static property has no owner expression, so null is passed as the target, which
            // PropertyInfo.SetValue accepts for static properties. Otherwise a lambda over the
            // same parameter is compiled that yields x.A for x => x.A.B. It runs on every set, so
            // x.A must be non-null at that moment or SetValue throws.
            Func<T, object> getOwner = ownerExpression == null
                ? (Func<T, object>)(o => null)
                : Expression.Lambda<Func<T, object>>(
                    Expression.Convert(ownerExpression, typeof(object)),
                    expression.Parameters).Compile();
            return (obj, value) => property.SetValue(getOwner(obj), value);
        }

        public static PropertyInfo GetPropertyInfo<T, TValue>(Expression<Func<T, TValue>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            // 获取属性表达式
            MemberExpression memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                // 处理可空类型情况
                var unaryExpression = expression.Body as UnaryExpression;
                if (unaryExpression != null)
                {
                    memberExpression = unaryExpression.Operand as MemberExpression;
                }
            }

            if (memberExpression == null)
            {
                throw new ArgumentException(
                    "Expression must be a member access",
                    nameof(expression));
            }

            // 获取属性信息
            var memberInfo = memberExpression.Member;
            // Unlike CreateSetter, a field access does not throw here: the as-cast yields null,
            // and that null is returned.
            var property = memberInfo as PropertyInfo;

            return property;
        }
    }
}
