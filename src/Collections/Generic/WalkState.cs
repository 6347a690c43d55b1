namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// Where one of the project's enumerators is: a walk starts on its first MoveNext and ends when
    /// it is disposed, after which MoveNext returns false.
    /// </summary>
    internal enum WalkState
    {
        NotStarted,
        Walking,
        Disposed
    }
}
