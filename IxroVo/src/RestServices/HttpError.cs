/*
 * FromJsonOrNull returns null when the content does not parse or when Message is blank or
 * whitespace.
 */
using System.Net.Http;

namespace IxroVo.RestServices
{
	public class HttpError
	{
		public string Message { get; set; }

		public static HttpError FromJsonOrNull( string content )
		{
			var error = content.FromJsonOrNull<HttpError>();

			if ( error == null || error.Message.IsNullOrWhiteSpace() )
			{
				return null;
			}

			return error;
		}
	}
}
