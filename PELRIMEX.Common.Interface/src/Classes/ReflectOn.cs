using System;
using System.Linq.Expressions;
using System.Reflection;

namespace PELRIMEX.Common.Interface.Classes
{
    /// <summary>
    /// Names a member of T from a lambda, so property-change names follow renames.
    /// </summary>
    public static class ReflectOn<T>
    {
        public static PropertyInfo GetProperty<TProperty>(Expression<Func<T, TProperty>> expProperty)
        {
            return (PropertyInfo)((MemberExpression)expProperty.Body).Member;
        }
    }
}
