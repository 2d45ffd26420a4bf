/*
 * Exception with no message, marking that a required connection is unavailable.
 */
using System;

namespace MelvoRio.CantWaitToLearn.Network
{
	public class RequiredConnectionNotAvailableException : Exception
	{
		public RequiredConnectionNotAvailableException() {}
	}
}
