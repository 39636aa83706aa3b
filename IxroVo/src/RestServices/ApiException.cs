namespace IxroVo.RestServices
{
	/// <summary>
	/// An exception thrown when an API call fails.
	/// </summary>
	public class ApiException : Exception
	{
		/// <summary>
		/// Carries only a message; callers get no status code from it.
		/// </summary>
		public ApiException( string message )
			: base( message )
		{
		}
	}
}
