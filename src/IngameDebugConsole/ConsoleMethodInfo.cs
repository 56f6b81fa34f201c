/*
 * Holds what the console needs to call one command: the method, its parameter types, the object to
 * call it on and a signature string.
 */
using System.Reflection;

namespace IngameDebugConsole
{
	// Information about a method marked by ConsoleMethodAttribute
	public class ConsoleMethodInfo
	{
		public readonly MethodInfo method;
		public readonly System.Type[] parameterTypes;
		public readonly object instance;
		public readonly string signature;

		public ConsoleMethodInfo( MethodInfo method, System.Type[] parameterTypes, object instance, string signature )
		{
			this.method = method;
			this.parameterTypes = parameterTypes;
			this.instance = instance;
			this.signature = signature;
		}

		// Check if this console method still has a valid instance attached
		public bool IsValid()
		{
			if( !method.IsStatic )
			{
				// Static methods need no instance. The Equals(null) check also catches destroyed
				// Unity objects, which compare equal to null while the reference is still set.
				if( instance == null || instance.Equals( null ) )
					return false;
			}

			return true;
		}
	}
}
