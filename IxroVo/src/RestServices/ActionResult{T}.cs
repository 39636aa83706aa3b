/*
 * Adds a typed Data payload to ActionResult. It is stored as given, whether or not the call
 * succeeded.
 */
using System.Net;

namespace IxroVo.RestServices
{
	public class ActionResult<T> : ActionResult
	{
		public T Data { get; }

		public ActionResult( HttpStatusCode statusCode, bool isSuccess, T data, int errorCode, string errorMessage ) : base( statusCode, isSuccess, errorCode, errorMessage )
		{
			Data = data;
		}
	}
}
