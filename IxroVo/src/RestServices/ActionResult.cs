/*
 * Immutable outcome of a REST call: status code, success flag, error code and message. IsError is
 * just the negation of IsSuccess, which is not derived from the status code.
 */
using System.Net;

namespace IxroVo.RestServices
{
	public class ActionResult
	{
		public HttpStatusCode StatusCode { get; }
		public bool IsSuccess { get; }
		public bool IsError => !IsSuccess;
		public int ErrorCode { get; }
		public string ErrorMessage { get; }

		public ActionResult( HttpStatusCode statusCode, bool isSuccess, int errorCode, string errorMessage )
		{
			StatusCode = statusCode;
			IsSuccess = isSuccess;
			ErrorCode = errorCode;
			ErrorMessage = errorMessage;
		}
	}
}
