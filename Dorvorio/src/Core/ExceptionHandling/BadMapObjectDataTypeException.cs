/*
 * Exception for a map object data type that has no handling; the type value is formatted into its
 * message.
 */
using System;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Core.ExceptionHandling
{
	public class BadMapObjectDataTypeException : System.Exception
	{
		public BadMapObjectDataTypeException(DataType dataType)
			: base($"Unknown or unsupported map object data type provided. Data type: {dataType}")
		{
		}
	}
}
