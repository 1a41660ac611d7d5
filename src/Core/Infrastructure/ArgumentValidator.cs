/*
 * Guard helpers that throw on bad arguments. DebuggerStepThrough keeps the debugger out of them,
 * so a break stops at the caller.
 */
using System;
using System.Diagnostics;

namespace Shared.Core.Infrastructure
{
	public static class ArgumentValidator
	{
		[DebuggerStepThrough]
		public static void ValidateNull(string argumentName, object argumentValue)
		{
			if (argumentValue == null)
			{
				throw new ArgumentNullException(argumentName);
			}
		}

		[DebuggerStepThrough]
		public static void ValidateNullOrWhiteSpace(string argumentName, string argumentValue)
		{
			// Empty and whitespace-only strings fail the same way as null, and all three throw
			// ArgumentException, not ArgumentNullException.
			if (string.IsNullOrWhiteSpace(argumentValue))
			{
				throw new ArgumentException("Argument is null or empty", argumentName);
			}
		}
	}
}
