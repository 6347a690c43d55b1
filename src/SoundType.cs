/// <summary>
/// Three sound cases: the level cleared, the level failed, and a wrong hit.
/// </summary>
public enum SoundType
{
	LevelClear,
	LevelFail,
	WrongHit
}
