using System;
using System.Reflection;

namespace JaldeFen.Utilities.Reflection
{
	/// <summary>
	/// Reads a member of an object by name: a property, a field or a method without parameters
	/// (such as "ToString").
	/// </summary>
	public static class BRAVAFENObjectUtils
	{
		public static object GetValue(object objSource, string sMember)
		{
			Type tpSource = objSource.GetType();
			
			PropertyInfo objProperty = tpSource.GetProperty(sMember);
			if (objProperty != null) return objProperty.GetValue(objSource, null);
			
			FieldInfo objField = tpSource.GetField(sMember);
			if (objField != null) return objField.GetValue(objSource);
			
			MethodInfo objMethod = tpSource.GetMethod(sMember, Type.EmptyTypes);
			if (objMethod != null) return objMethod.Invoke(objSource, null);
			
			throw new MissingMemberException(tpSource.FullName, sMember);
		}
	}
}
