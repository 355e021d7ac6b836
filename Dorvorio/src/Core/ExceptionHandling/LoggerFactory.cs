/*
 * Picks an ILogger by runtime environment. GetEnvironment returns Unity unconditionally, and the
 * default branch also yields UnityLogger, so GetLogger returns a UnityLogger every time.
 */
using Dorvorio.Core.Logger;

namespace Dorvorio.Core.ExceptionHandling
{
	public class LoggerFactory
	{
		public ILogger GetLogger()
		{
			switch (GetEnvironment())
			{
				case Environment.Unity:
					return new UnityLogger();
				case Environment.Nonunity:
					return new CSharpLogger();
				default:
					return new UnityLogger();
			}
		}

		public Environment GetEnvironment()
		{
			return Environment.Unity;
		}

		public enum Environment {
			Unity, Nonunity
		}
	}
}
