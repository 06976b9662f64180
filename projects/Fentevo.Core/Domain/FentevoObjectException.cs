/*
 * Exception thrown by Get when an Id is in neither cache dictionary.
 */
using System;

namespace Fentevo.Domain
{
	public class FentevoObjectException : Exception
	{
		public FentevoObjectException (String msg) : base (msg)
		{
		}
	}
}
