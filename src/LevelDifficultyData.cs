/*
 * Serializable pairing of a level id string with a float difficulty value.
 */
using System;

[Serializable]
public struct LevelDifficultyData
{
	public string id;

	public float difficulty;
}
