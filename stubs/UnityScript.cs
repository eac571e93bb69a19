// Stand-in for the UnityScript and Boo runtime libraries (UnityScript.Lang.Array,
// Boo.Lang.Runtime.RuntimeServices), which no package serves.
namespace UnityScript.Lang
{
	public class Array : System.Collections.ArrayList
	{
		public int length { get { return Count; } }
		public void Push (object item) { Add(item); }
		public string Join (string separator) { return string.Join(separator, ToArray()); }

		public static implicit operator Array (System.Array items)
		{
			Array array = new Array();
			array.AddRange(items);
			return array;
		}
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static bool EqualityOperator (object lhs, object rhs) { return Equals(lhs, rhs); }
	}
}
