// Stands in for Stan's Assets' SA.Common.Models.Result: whether a native call succeeded.
namespace SA.Common.Models
{
	public class Result
	{
		public Result(bool succeeded)
		{
			IsSucceeded = succeeded;
		}

		public bool IsSucceeded { get; }
	}
}
