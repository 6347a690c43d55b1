/*
 * Serializable set of colors and one ground material describing a level's look.
 */
using System;
using UnityEngine;

[Serializable]
public struct LevelTheme
{
	public Color ground;

	public Color background;

	public Color trajectoryStart;

	public Color trajectoryEnd;

	public Material groundMaterial;
}
