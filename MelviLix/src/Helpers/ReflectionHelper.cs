/*
 * Compiles expression trees into delegates that call a given method directly on a target typed as
 * object, one delegate for reading and one for writing.
 */
namespace MelviLix.Helpers
{
    using System;
    using System.Reflection;
    using System.Linq.Expressions;

    public static class ReflectionHelper
    {
        public static Func<object, object> BuildGetAccessor(MethodInfo method)
        {
            var obj = Expression.Parameter(typeof(object), "o");

            // Builds o => (object)((DeclaringType)o).method(). The method must be a parameterless
            // instance method, and a target of another type throws InvalidCastException when the
            // delegate runs.
            var expr =
                Expression.Lambda<Func<object, object>>
                    (
                        Expression.Convert(Expression.Call(Expression.Convert(obj, method.DeclaringType), method), typeof(object)),
                        obj
                    );

            return expr.Compile();
        }

        public static Action<object, object> BuildSetAccessor(MethodInfo method)
        {
            if (method == null)
            {
                // read only property.
                return null;
            }

            var obj = Expression.Parameter(typeof(object), "o");
            var value = Expression.Parameter(typeof(object));

            // Builds (o, v) => ((DeclaringType)o).method((ParamType)v), using the type of the
            // first parameter only.
            var expr =
                Expression.Lambda<Action<object, object>>
                    (
                        Expression.Call(Expression.Convert(obj, method.DeclaringType), method, Expression.Convert(value, method.GetParameters()[0].ParameterType)),
                        obj, value
                    );

            return expr.Compile();
        }
    }
}
