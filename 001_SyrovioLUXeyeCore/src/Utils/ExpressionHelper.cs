/*
 * Reads member names, dotted member paths and reflection info out of lambda expressions, and
 * builds compiled getter and setter delegates from member names. Every name-reading method goes
 * through GetMemberExpression, which accepts a body that is either a member access or a unary node
 * wrapping one, such as the Convert added when a value-type member is returned as object.
 * GetMemberPath follows nested accesses back to the lambda parameter, while GetPropertyName<T,
 * TResult> rejects them. The delegate builders compile once per call, so callers such as
 * ModifyProperty keep the result instead of rebuilding it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Syrovio.LUXeye.Core.Utils
{
    public static class ExpressionHelper
    {
        private static readonly string ShouldNotBeNull = "{0} should not be null!";

        
        
        /// <summary>
        /// Method to get the member path to prevent collisions in objects with member names.
        /// </summary>
        /// <param name="lambdaExpression">Lambda expression used to parse the member names.</param>
        /// <param name="propertyType">The Type of the property determined by the expression</param>
        /// <returns>A string representing the full access path for the property</returns>
        public static string GetMemberPath<T>(Expression<Func<T, object>> lambdaExpression, out Type propertyType)
        {
            var memberExpression = GetMemberExpression(lambdaExpression);
            var result = memberExpression.Member.Name;
            // propertyType is taken from the outermost member before the loop below reassigns
            // memberExpression, so it is the type of the last segment of the path.
            propertyType = memberExpression.Type;
            // A body like x => x.Name skips this block and returns "Name"; only a nested access
            // builds a path.
            if (memberExpression.Expression.NodeType == ExpressionType.MemberAccess)
            {
                // Names are pushed from the outermost member inward, so popping restores source
                // order. For x => x.Address.Street, Street and then Address are pushed, and the
                // pops build "Address.Street." before the trailing dot is removed.
                var propertyStack = new Stack<string>();
                propertyStack.Push(result);
                var expression = memberExpression.Expression;
                while (expression.NodeType == ExpressionType.MemberAccess)
                {
                    memberExpression = (MemberExpression)expression;
                    propertyStack.Push(memberExpression.Member.Name);
                    expression = memberExpression.Expression;
                }
                // The chain must end at the lambda parameter. One ending at a captured variable, a
                // constant or a method call result throws NotSupportedException.
                if (expression.NodeType != ExpressionType.Parameter)
                    throw new NotSupportedException();
                var builder = new StringBuilder();
                while (propertyStack.Count != 0)
                {
                    builder.Append(propertyStack.Pop());
                    builder.Append('.');
                }
                builder.Remove(builder.Length - 1, 1);
                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Determines the name of a chosen property.
        /// </summary>
        /// <typeparam name="T">Type of the view model.</typeparam>
        /// <param name="propertyExpression">The expression that represents the chosen property.</param>
        /// <returns>The name of the property used in this expression.</returns>
        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            // The cast selects the non-generic LambdaExpression overload; without it, overload
            // resolution would choose this same generic method again.
            return GetPropertyName((LambdaExpression) propertyExpression);
        }

        public static string GetPropertyName(LambdaExpression propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException("propertyExpression");

            var memberExpression = GetMemberExpression(propertyExpression);
            // Only the last member's name is returned, so () => a.B.C yields "C" and nesting is
            // not rejected here.
            return memberExpression.Member.Name;
        }

        /// <summary>
        /// Finds the name of a property.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> lambdaExpression)
        {
            // TResult is fixed to object, so value-type members arrive wrapped in Convert and are
            // unwrapped by GetMemberExpression.
            return GetPropertyName<T, object>(lambdaExpression);
        }

        /// <summary>
        /// Finds the name of a property.
        /// </summary>
        public static string GetPropertyName<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            var memberExpression = GetMemberExpression(lambdaExpression);
            var result = memberExpression.Member.Name;
			// Only direct members of the parameter are allowed: x => x.Name returns "Name", while
			// x => x.A.B throws InvalidOperationException.
			if (memberExpression.Expression.NodeType == ExpressionType.MemberAccess)
            {
                throw new InvalidOperationException();
            }
            return result;
        }

        private static MemberExpression GetMemberExpression(LambdaExpression lambdaExpression, bool throwIfPropertyIsStatic = false)
        {
            if (lambdaExpression == null) throw new ArgumentNullException("lambdaExpression");

            // A plain member access is used as is; otherwise the body has to be a unary node, such
            // as a Convert or a cast, whose operand is a member access.
            var memberExpression = lambdaExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                var unaryExpression = lambdaExpression.Body as UnaryExpression;
                if (unaryExpression == null)
                    throw new NotSupportedException();
                memberExpression = unaryExpression.Operand as MemberExpression;
                if (memberExpression == null)
                    throw new ArgumentException("Expression is not a member access expression", "lambdaExpression");
            }

            return memberExpression;
        }

        public static MemberInfo GetMemberInfo<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            var memberExpression = GetMemberExpression(lambdaExpression);
            // The member may be a field or a property; GetPropertyInfo narrows it to properties.
            return memberExpression.Member;
        }

        public static PropertyInfo GetPropertyInfo<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            var propertyInfo = GetMemberInfo(lambdaExpression) as PropertyInfo;
            // A lambda that reads a field passes GetMemberExpression but fails here.
            if (propertyInfo == null)
                throw new InvalidOperationException("The provided lambda expression is not a property expression!");

            return propertyInfo;
        }

        public static Func<object, object> GetMemberFunction(object obj, string memberName)
        {
            // obj is embedded in the expression as a constant, so the compiled function ignores
            // its argument x and always reads the member from obj, fetching its current value on
            // each call.
            var memberExpression = Expression.PropertyOrField(Expression.Constant(obj), memberName);
            var objParam = Expression.Parameter(typeof (object), "x");
            // Convert boxes value-type members so the result fits Func<object, object>.
            var getFunction = Expression.Lambda<Func<object, object>>(Expression.Convert(memberExpression, typeof (object)), objParam).Compile();
            return getFunction;
        }

        /// <summary>
        /// Builds and compiles (instance, value) =&gt; instance.propertyName = value. The value
        /// parameter carries the property's name only as a label, and Expression.Property fails at
        /// build time if TObject has no such property.
        /// </summary>
        public static Action<TObject, TProperty> GetPropertySetter<TObject, TProperty>(string propertyName)
        {
            var instanceParam = Expression.Parameter(typeof (TObject));
            var valueParam = Expression.Parameter(typeof (TProperty), propertyName);
            var setterCall = Expression.Assign(Expression.Property(instanceParam, propertyName),
                valueParam);
            var setter = Expression.Lambda<Action<TObject, TProperty>>(setterCall,
                instanceParam,
                valueParam).Compile();
            return setter;
        }
    }
}
