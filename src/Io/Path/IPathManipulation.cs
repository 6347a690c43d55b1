namespace Lanvivia.Io.Path
{
	/// <summary>
	/// A path type whose operations give paths of the same type.
	/// </summary>
	public interface IPathManipulation<TPath>
	{
	}
}
