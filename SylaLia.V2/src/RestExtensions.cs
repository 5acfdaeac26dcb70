/*
 * Extensions that turn a Services.ResponseInfo into a success check and Serilog warnings tagged
 * ResponseInfo. IsUnsuccessful returns true for a failed response and by default calls LogErrors.
 * LogErrors writes one warning for the Error part and one for the Exception part, each only when
 * that value fails the IsDefault test.
 */
using System;

using Campus.Common.SharedHelpers.Extensions;

using Serilog;

namespace SylaLia.V2
{
	public static class RestExtensions
	{
		public static bool IsUnsuccessful(this Services.ResponseInfo responseInfo, bool logErrors = true)
		{
			if (responseInfo.IsSuccessful)
				return false;

			if (logErrors)
				LogErrors(responseInfo);

			return true;
		}

		public static void LogErrors(this Services.ResponseInfo responseInfo)
		{
			if (!responseInfo.Error.IsDefault())
				Log.Logger.WithTag("ResponseInfo")
					.Warning("Uri: {Uri}, Code: {Code}, Error: {Error}",
						responseInfo.Uri,
						responseInfo.Error.Code,
						responseInfo.Error.Message);

			if (!responseInfo.Exception.IsDefault())
				Log.Logger.WithTag("ResponseInfo")
					.Warning("Uri: {Uri}, StatusCode: {Code}, Exception: {Exception}",
						responseInfo.Uri,
						responseInfo.StatusCode,
						responseInfo.Exception.Message);
		}
	}
}
