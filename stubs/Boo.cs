// Stand-in for the Boo and UnityScript runtimes that code compiled from UnityScript calls (no registry serves them).
using System;
using System.Collections.Generic;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static object Coerce(object value, Type type) => Convert.ChangeType(value, type);
	}
}

namespace UnityScript.Lang
{
	public class Array : List<object> { public int length => Count; }
}
