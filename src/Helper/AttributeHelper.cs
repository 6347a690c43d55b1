using Lanvivia.Reflection;

namespace Lanvivia.Helper
{
	public static class AttributeHelper
	{
		/// <summary>
		/// Runs the query and returns what it found.
		/// </summary>
		public static IReflectionTypeResult GetReflectionTypeResult(this IReflectionTypeQuery query)
		{
			return query.result;
		}
	}
}
