/*
 * Exception for user-setting load and save failures, holding only a message.
 */
using System;

namespace Cydalor.Core.UserSettings
{
	public class UserSettingsException : Exception
	{
		public UserSettingsException (string message) : base (message)
		{
		}
	}
}
