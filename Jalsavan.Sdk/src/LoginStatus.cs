/*
 * Shared login state: an integer lock flag that ResetLocker sets back to 0 atomically, and a
 * LoginProcess that forwards text to OutPut subscribers.
 */
using System;
using System.Threading;

namespace Jalsavan.Sdk
{
	public static class LoginStatus
	{
		public static int LoginingLocker = 0;

		public static LoginProcess Process = new LoginProcess();

		public static void ResetLocker()
		{
			Interlocked.Exchange(ref LoginingLocker, 0);
		}
	}

	public class LoginProcess
	{
		public event EventHandler OutPut;

		public void Write(string value)
		{
			// The text travels as the sender argument with null event args, so a handler has to
			// cast sender to string.
			OutPut?.Invoke(value, null);
		}
	}
}
