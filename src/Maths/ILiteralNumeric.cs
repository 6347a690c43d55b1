namespace Lanvivia.Maths
{
	/// <summary>
	/// A type that stands for a constant, so the constant can be a generic parameter: the value
	/// is read from default(T).
	/// </summary>
	public interface ILiteralNumeric<TValue>
	{
		TValue value { get; }
	}

	public interface ILiteralInteger : ILiteralNumeric<int>
	{
	}
}
