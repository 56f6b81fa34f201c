/*
 * Marks methods to be run as console commands, each with a command name and description;
 * AllowMultiple lets one method be registered under several commands.
 */
using System;

namespace IngameDebugConsole
{
	// An attribute that can be applied to methods of MonoBehaviours to expose them to the console
	[AttributeUsage( AttributeTargets.Method, Inherited = false, AllowMultiple = true )]
	public class ConsoleMethodAttribute : Attribute
	{
		/// <summary>
		/// Set only by the constructor and exposed through the read-only properties below.
		/// </summary>
		private string m_command;
		private string m_description;

		// Useful if you want to expose a library of methods where duplicate method names from separate classes
		// need to be forced into unique command names.
		public ConsoleMethodAttribute( string command, string description )
		{
			m_command = command;
			m_description = description;
		}

		// The name of the console command to run this method
		public string Command { get { return m_command; } }

		// A description of what this method does
		public string Description { get { return m_description; } }
	}
}
