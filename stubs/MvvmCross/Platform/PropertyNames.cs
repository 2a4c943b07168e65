// Stand-in for MvvmCross 5 (MvvmCross.Platform.Core): the property name named by a
// `() => Property` expression, for property-change notification.
using System;
using System.Linq.Expressions;

namespace MvvmCross.Platform.Core
{
    public static class MvxPropertyNameExtensionMethods
    {
        public static string GetPropertyNameFromExpression<T>(this object target, Expression<Func<T>> expression)
        {
            var body = expression.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            if (body is MemberExpression member)
                return member.Member.Name;
            throw new ArgumentException("The expression must name a property, as in () => Property", nameof(expression));
        }
    }
}
