/*
 * Turns a lambda that accesses a property into that property's name as a string, joining chained
 * member accesses into a dotted path.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace UConnector.Config
{
    public class PropertyName
    {
        /// <summary>
        /// The object return type makes the compiler wrap value-type members in a Convert node,
        /// which GetMemberName unwraps.
        /// </summary>
        public static string For<T>(Expression<Func<T, object>> expression)
        {
            Expression body = expression.Body;
            return GetMemberName(body);
        }

        public static string For(Expression<Func<object>> expression)
        {
            Expression body = expression.Body;
            return GetMemberName(body);
        }


        /// <summary>
        /// Recurses only while the inner expression is itself a member access, so x =&gt; x.A.B
        /// yields "A.B" and the parameter x is dropped; any other node type throws.
        /// </summary>
        public static string GetMemberName(Expression expression)
        {

            var member = expression as MemberExpression;
            if (member != null)
            {
                if (member.Expression != null && member.Expression.NodeType == ExpressionType.MemberAccess)
                {
                    return GetMemberName(member.Expression) + "." + member.Member.Name;
                }
                return member.Member.Name;
            }

            var unary = expression as UnaryExpression;
            if (unary != null)
            {
                // For example x => x.Count with an int Count compiles to Convert(x.Count), which
                // is unwrapped here, while other unary nodes such as negation are rejected.
                if (unary.NodeType != ExpressionType.Convert)
                {
                    throw new Exception(string.Format("Cannot interpret member from {0}", expression));
                }
                return GetMemberName(unary.Operand);
            }

            throw new Exception(string.Format("Could not determine member from {0}", expression));
        }

    }
}
