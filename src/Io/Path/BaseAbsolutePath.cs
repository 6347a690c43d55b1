/*
 * Gives absolute path types a self-typed base, so appending a relative path, making a temporary
 * sibling and taking the parent directory all return the concrete type. Each of these builds a
 * string in BasePath and passes it to the subclass's CreatePathFromString, which validates it
 * again. Absolute paths use the platform's separator and reject empty strings.
 */
#region Imports

using System;

using UnityEngine;

#endregion

namespace Lanvivia.Io.Path {

	#region Classes

	public abstract class BaseAbsolutePath<TPath> : BasePath, IPathManipulation<TPath> where TPath: BaseAbsolutePath<TPath> {
		protected abstract TPath CreatePathFromString (string pathString);

		protected BaseAbsolutePath (string pathString) : base(System.IO.Path.DirectorySeparatorChar, pathString) { }

		/// <summary>
		/// An empty string throws here, whereas relative paths accept one. For example,
		/// GetDirectory on "/data" yields "" and so throws.
		/// </summary>
		protected override string ValidateAndFixupPathString(string pathStringToFix) {
			if (pathStringToFix.Length > 0) {
				return base.ValidateAndFixupPathString(pathStringToFix);
			}
			throw new ArgumentException("Cannot specify empty strings when using path-type " + GetType());
		}

		public TPath Append(BaseRelativePath pathToAppend) {
			var pathString = CombinePathStrings(pathToAppend);
			return CreatePathFromString(pathString);
		}

		public TPath AppendRelativePath (string pathStringToAppend) {
			var path = new Path.RelativePath(pathStringToAppend);
			return Append(path);
		}

		public TPath CreateTemporary() {
			var temporaryPath = GetTemporaryPathString();
			return CreatePathFromString(temporaryPath);
		}

		public TPath GetDirectory () {
			var directoryPath = GetDirectoryString();
			return CreatePathFromString(directoryPath);
		}
	}

	#endregion
}
