/*
 * ILogger that writes every level the same way to the console, with no prefix. The exception
 * overloads print only the message, without a stack trace, and append " for " and the object's
 * text.
 */
using System;
using Dorvorio.Core.Logger;

namespace Dorvorio.Core.ExceptionHandling
{
	public class CSharpLogger : ILogger
	{
		public void LogMessage(string message)
		{
			Console.WriteLine(message);
		}

		public void LogWarning(string message)
		{
			Console.WriteLine(message);
		}

		public void LogError(string message)
		{
			Console.WriteLine(message);
		}

		public void LogErrorWithException(System.Exception e)
		{
			Console.WriteLine(e.Message);
		}

		public void LogErrorWithException(System.Exception e, object obj)
		{
			Console.WriteLine(e.Message + " for " + obj?.ToString());
		}
	}
}
