/*
 * Serializable wall look: material, base and hit colors, and an animator controller.
 */
using System;
using UnityEngine;

[Serializable]
public struct WallColor
{
	public Material material;

	public Color baseColor;

	public Color hitColor;

	public RuntimeAnimatorController animatorController;
}
