/*
 * Mutable pair of an error code and message for a block action.
 */
namespace IxroVo.RestServices
{
	public class BlockActionError
	{
		public int Code { get; set; }

		public string Message { get; set; }
	}
}
