/*
 * ILogger that forwards each level to Unity's Debug log. The overload with a context object casts
 * it to UnityEngine.Object, so an object of any other type makes that cast throw.
 */
using System;
using Dorvorio.Core.Logger;
using UnityEngine;

namespace Dorvorio.Core.ExceptionHandling
{
	public class UnityLogger : ILogger
	{
		public void LogMessage(string message)
		{
			Debug.Log(message);
		}

		public void LogWarning(string message)
		{
			Debug.LogWarning(message);
		}

		public void LogError(string message)
		{
			Debug.LogError(message);
		}

		public void LogErrorWithException(System.Exception e)
		{
			Debug.LogException(e);
		}

		public void LogErrorWithException(System.Exception e, object obj)
		{
			Debug.LogException(e, (UnityEngine.Object)obj);
		}
	}
}
