// Stand-in for the Boo and UnityScript runtimes that code compiled from UnityScript calls (no registry serves them).
using System;
using System.Collections.Generic;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(object left, object right) => string.Concat(left, right);
		public static object Coerce(object value, Type type) => Convert.ChangeType(value, type);
		public static bool EqualityOperator(object left, object right) => Equals(left, right);
	}
}

namespace UnityScript.Lang
{
	public class Array : List<object> { public int length => Count; }
}
