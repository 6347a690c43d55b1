/*
 * Stores a path as one string with a fixed separator and provides string-level path operations for
 * the relative and absolute path types. Every constructor passes the string through
 * ValidateAndFixupPathString, so operations that build a new instance, such as Append or
 * GetDirectory, validate their result again. Equality, hashing and ordering are case-insensitive
 * and defined only between paths of the same concrete type. RelativePath and UnityPath use '/',
 * SystemPath uses the platform separator, and ResourcesPath can be turned into a form relative to
 * its innermost resources folder.
 */
#region Imports

using System;
using System.IO;
using System.Linq;

#endregion

namespace Lanvivia.Io.Path {
	#region Classes

	/// <summary>
	/// Only members marked SerialiseInclude take part in serialisation, which here is pathString.
	/// </summary>
	[SerialiseOptIn]
	public abstract class BasePath : IEquatable<BasePath>, IComparable {
		protected const char LinuxDirectorySeparator = '/';
		protected const char WindowsDirectorySeparator = '\\';

		/// <summary>
		/// Set once in the constructor, and it is '\0' for instances made through the parameterless
		/// constructor.
		/// </summary>
		protected readonly char DirectorySeparator;

		/// <summary>
		/// Holds the validated string, already using DirectorySeparator throughout.
		/// </summary>
		[SerialiseInclude] 
		protected string pathString { get; set; }

		protected BasePath() { }
	
		protected BasePath (char directorySeparator, string pathString) {
			DirectorySeparator = directorySeparator;
			this.pathString = ValidateAndFixupPathString(pathString);
		}

		/// <summary>
		/// Rejects characters from GetInvalidPathChars, then converts the other separator style to
		/// this type's own. For example, with '/' the string "a\\b" becomes "a/b". Any separator
		/// other than '/' or '\\' throws. This runs from the base constructor, before derived
		/// constructor bodies.
		/// </summary>
		protected virtual string ValidateAndFixupPathString (string pathStringToFix) {
			var invalidPathChars = System.IO.Path.GetInvalidPathChars();
			var invalidCharIndex = pathStringToFix.IndexOfAny(invalidPathChars);
			if (invalidCharIndex >= 0) {
				throw new ArgumentException("Path '" + pathStringToFix + "' has invalid path-characters.");
			}
            switch (DirectorySeparator) {
            case LinuxDirectorySeparator:
                return pathStringToFix.Replace(WindowsDirectorySeparator, LinuxDirectorySeparator);
            case WindowsDirectorySeparator:
                return pathStringToFix.Replace(LinuxDirectorySeparator, WindowsDirectorySeparator);
            default:
				throw new ArgumentException("Invalid directory separator '" + DirectorySeparator + "' specified for path-type " + this.GetType());
            }
		}

		/// <summary>
		/// When either side is empty or ".", the other side is returned unchanged, so "." plus "b"
		/// gives "b". Otherwise the parts are joined, so "a" plus "b/c" gives "a/b/c". Callers wrap
		/// the result in a new instance, which converts the appended part's separators.
		/// </summary>
		protected string CombinePathStrings (BasePath pathToAppend) {
			var pathToAppendString = pathToAppend.pathString;
			if (string.IsNullOrEmpty(pathString) || pathString.Equals(".")) {
				return pathToAppendString;
			}
			if (string.IsNullOrEmpty(pathToAppendString) || pathToAppendString.Equals(".")) {
				return pathString;
			}
			return pathString + DirectorySeparator + pathToAppendString;
		}

		/// <summary>
		/// Resolves the relative string against the process's current directory through
		/// Path.GetFullPath.
		/// </summary>
		protected static string GetFullPathString (BasePath relativePath) {
			var pathString = relativePath.pathString;
			return System.IO.Path.GetFullPath(pathString);
		}

		/// <summary>
		/// Returns everything before the last separator. "a/b/c" gives "a/b", while "c" and "/c"
		/// both give an empty string.
		/// </summary>
		protected string GetDirectoryString () {
			var separatorIndex = pathString.LastIndexOf(DirectorySeparator);
			if (separatorIndex >= 0) {
				return pathString.Substring(0, separatorIndex);
			} else {
				return string.Empty;
			}
		}

		/// <summary>
		/// A new Random is created on each call with its own seed, so two calls at the same moment
		/// differ, and the number is non-negative, e.g. "save.json" becomes "save.json.48213".
		/// </summary>
		protected string GetTemporaryPathString() {
			var random = new System.Random(Guid.NewGuid().GetHashCode());
			var randomString = random.Next().ToString();
			return pathString + '.' + randomString;
		}

		/// <summary>
		/// Joins every entry. For example, "a", "b" and "c" with '/' give "a/b/c".
		/// </summary>
		protected static string CombineDirectories(char directorySeparator, string[] directories) {
			return CombineDirectories(directorySeparator, directories, directories.Length);
		}

		/// <summary>
		/// Joins the first length entries. The array must have at least one element, because
		/// directories[0] is read unconditionally.
		/// </summary>
		protected static string CombineDirectories(char directorySeparator, string[] directories, int length) {
			var pathBuilder = new System.Text.StringBuilder(directories[0]);
			for (var i = 1; i < length; i++) {
				pathBuilder.Append(directorySeparator);
				pathBuilder.Append(directories[i]);
			}
			return pathBuilder.ToString();
		}

		/// <summary>
		/// A leading separator produces an empty first element, so "/a/b" splits into "", "a" and
		/// "b".
		/// </summary>
		public string[] Split() {
			var splitChar = new char[] { DirectorySeparator };
			return pathString.Split(splitChar);
		}

		/// <summary>
		/// True when the file name starts with a dot, as in ".config". Throws when the path is
		/// empty or ends in a separator, since the file name is then empty.
		/// </summary>
		public bool Hidden {
			get {
				var filename = GetFilename();
                if (string.IsNullOrEmpty(filename)) {
                    throw new InvalidOperationException("File name is empty");
                }
				return filename[0] == '.';
			}
		}

		public string GetFilename() {
			var separatorIndex = pathString.LastIndexOf(DirectorySeparator);
			if (separatorIndex >= 0) {
				return pathString.Substring(separatorIndex + 1);
			} else {
				return pathString;
			}
		}

		/// <summary>
		/// Cuts at the last dot, so "archive.tar.gz" gives "archive.tar" and ".config" gives an
		/// empty string.
		/// </summary>
		public string GetFilenameMinusExtension() {
			var filename = GetFilename();
			var extensionSeparatorIndex = filename.LastIndexOf('.');
			if (extensionSeparatorIndex >= 0) {
				return filename.Substring(0, extensionSeparatorIndex);
			} else {
				return filename;
			}
		}

		/// <summary>
		/// Takes the text after the last dot, so "archive.tar.gz" gives "gz", and a name without a
		/// dot gives an empty string.
		/// </summary>
		public string GetExtension() {
			var filename = GetFilename();
			var extensionSeparatorIndex = filename.LastIndexOf('.');
			if (extensionSeparatorIndex >= 0) {
				return filename.Substring(extensionSeparatorIndex + 1);
			} else {
				return string.Empty;
			}
        }

		/// <summary>
		/// Null or a non-path object gives false, but a path of a different concrete type throws
		/// through Equals(BasePath).
		/// </summary>
		public override bool Equals(object otherObject) {
			var otherPath = otherObject as BasePath;
			return otherPath != null && Equals(otherPath);
		}

		/// <summary>
		/// Lower-cases the string to match the case-insensitive Equals, so "A/b" and "a/B" hash
		/// alike.
		/// </summary>
		public override int GetHashCode() {
			var caseInsensitivePath = pathString.ToLower();
			return caseInsensitivePath.GetHashCode();
		}

		/// <summary>
		/// Compares the lower-cased strings with string.CompareTo. A null or non-path argument
		/// leaves otherPath null, so the GetType call throws NullReferenceException.
		/// </summary>
		public int CompareTo(object otherObject) {
			var ourType = GetType();
			var otherPath = otherObject as BasePath;
			var theirType = otherPath.GetType();

			if (ourType.Equals (theirType)) {
				var caseInsensitivePath = pathString.ToLower();
				var caseInsensitiveOtherPath = otherPath.pathString.ToLower();
				return caseInsensitivePath.CompareTo(caseInsensitiveOtherPath);
			}
			throw new ArgumentException("Cannot compare path of type: " + ourType + ": with path of type: " + theirType);
		}

		/// <summary>
		/// Paths of the same concrete type are equal regardless of case. Comparing, for example, a
		/// RelativePath with a UnityPath throws instead of returning false.
		/// </summary>
		public bool Equals(BasePath other) {
			var ourType = GetType();
			var otherType = other.GetType();
			if (ourType.Equals (otherType)) {
				var caseInsensitivePath = pathString.ToLower();
				var caseInsensitiveOtherPath = other.pathString.ToLower();
				return caseInsensitivePath.Equals(caseInsensitiveOtherPath);
			}
			throw new ArgumentException("Cannot test whether paths are equal because they're of different types.");
		}

		/// <summary>
		/// Produces, for example, "[Lanvivia.Io.Path.RelativePath: a/b]".
		/// </summary>
		public override string ToString()
		{
			return "[" + GetType() + ": " + pathString + "]";
		}

		/// <summary>
		/// Exposes the raw string to outside code without making pathString public.
		/// </summary>
		public class Manipulator {
			public static string GetAsString(BasePath path) {
				return path.pathString;
			}
		}
	}

    /// <summary>
    /// The non-generic base lets Append accept any relative path type, whatever its TPath.
    /// </summary>
    public abstract class BaseRelativePath : BasePath {
        protected BaseRelativePath() : base() {}
        protected BaseRelativePath(char directorySeparator, string pathString) : base(directorySeparator, pathString) {}
    }

    /// <summary>
    /// Provides the same self-typed operations as BaseAbsolutePath, but empty strings are allowed.
    /// </summary>
    public abstract class BaseRelativePath<TPath> : BaseRelativePath, IPathManipulation<TPath> where TPath : BaseRelativePath<TPath> {
		protected abstract TPath CreatePathFromString (string pathString);
        protected BaseRelativePath() : base() {}
		protected BaseRelativePath (char directorySeparator, string pathString) : base(directorySeparator, pathString) {}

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

	/// <summary>
	/// Uses '/' on every platform. When appended to a SystemPath, the separators are converted by
	/// that path's validation.
	/// </summary>
	public class RelativePath : BaseRelativePath<RelativePath> {
		const char platformDirectorySeparator = LinuxDirectorySeparator;

		public RelativePath (string pathString) : base(platformDirectorySeparator, pathString) { }
		/// <summary>
		/// Joins the parts with '/', so passing "a" and "b" gives "a/b".
		/// </summary>
		public RelativePath (params string[] directories) : base(platformDirectorySeparator, CombineDirectories(platformDirectorySeparator, directories)) {}

		protected override RelativePath CreatePathFromString (string pathString) {
			return new RelativePath(pathString);
		}

		/// <summary>
		/// For a RelativePath argument this overload is chosen over Append(BaseRelativePath), and
		/// it gives the same result.
		/// </summary>
		public RelativePath Append (RelativePath pathToAppend) {
			var pathString = CombinePathStrings(pathToAppend);
			return new RelativePath(pathString);
		}
	}

	public class ResourcesPath : UnityPath {
		const string resourcesString = "resources";
		
		public ResourcesPath (string pathString) : base(pathString) { }

		/// <summary>
		/// Hides the inherited GetDirectory so the parent directory stays a ResourcesPath rather
		/// than a UnityPath.
		/// </summary>
		public new ResourcesPath GetDirectory () {
			var directoryPath = GetDirectoryString();
			return new ResourcesPath(directoryPath);
		}

		public new class Manipulator : BasePath.Manipulator {
			/// <summary>
			/// Scans from the end for the innermost folder named "resources", ignoring case, then
			/// joins the parts after it and the file name without its extension. For example,
			/// "Assets/Resources/Sprites/hero.png" gives "Sprites/hero", and "Resources/hero.png"
			/// gives "hero". Throws if no such folder exists.
			/// </summary>
			public new static string GetAsString(ResourcesPath path) {
				var filename = path.GetFilenameMinusExtension();
				var pathParts = path.Split();
				var directorySeparator = path.DirectorySeparator;
				var startIndex = pathParts.Length - 1;
				for (var i = startIndex; i > 0; i--) {
					var directory = pathParts[i - 1];
					if (string.Compare(directory, resourcesString, true) == 0) {
						var newPathBuilder = new System.Text.StringBuilder();
						for (int j = i; j < startIndex; j++) {
							var newPathPart = pathParts[j];
							newPathBuilder.Append(newPathPart);
							newPathBuilder.Append(directorySeparator);
						}
						newPathBuilder.Append(filename);
						return newPathBuilder.ToString();
					}
				}
				throw new InvalidOperationException("Specified path does not contain a 'Resources' folder - " + BasePath.Manipulator.GetAsString(path));
			}
		}
	}

	/// <summary>
	/// CurrentPath, DataPath, StreamingAssetsPath and TemporaryCachePath are built on first access
	/// and then cached. PersistentDataPath and LogPath are rebuilt on every access.
	/// </summary>
	public class SystemPath : BaseAbsolutePath<SystemPath> {
		private static SystemPath currentPath;
		public static SystemPath CurrentPath {
			get {
				// Cached on first access, so a later change of the process's working directory is
				// not reflected.
				if (currentPath == null) {
					currentPath = new SystemPath(System.IO.Directory.GetCurrentDirectory());
				}
				return currentPath;
			}
		}
		private static SystemPath dataPath;
		public static SystemPath DataPath {
			get {
				if (dataPath == null) {
					dataPath = new SystemPath(UnityEngine.Application.dataPath);
				}
				return dataPath;
			}
		}
		/// <summary>
		/// Appends the category as a RelativePath. For example, "Data" becomes persistentDataPath
		/// plus a separator plus "Data", with separators converted to the platform's own.
		/// </summary>
		private static SystemPath GetPersistentDataPath(string category) {
			var path = new SystemPath(UnityEngine.Application.persistentDataPath);
			return path.AppendRelativePath(category);
		}
		public static SystemPath PersistentDataPath {
			get {
				var persistentDataPath = GetPersistentDataPath("Data");
				// Directory.EnsureExists is called on every access, not only the first.
				Directory.EnsureExists(persistentDataPath);
				return persistentDataPath;
			}
		}
		public static SystemPath LogPath {
			get {
				var logPath = GetPersistentDataPath("Logs");
				Directory.EnsureExists(logPath);
				return logPath;
			}
		}
		private static SystemPath streamingAssetsPath;
		public static SystemPath StreamingAssetsPath {
			get {
				if (streamingAssetsPath == null) {
					streamingAssetsPath = new SystemPath(UnityEngine.Application.streamingAssetsPath);
				}
				return streamingAssetsPath;
			}
		}
		private static SystemPath temporaryCachePath;
		public static SystemPath TemporaryCachePath {
			get {
				if (temporaryCachePath == null) {
					temporaryCachePath = new SystemPath(UnityEngine.Application.temporaryCachePath);
				}
				return temporaryCachePath;
			}
		}

		public SystemPath(string pathString) : base(pathString) { }

		/// <summary>
		/// Resolves the relative path against the current working directory before wrapping it.
		/// </summary>
		public static SystemPath CreateFullPath(BaseRelativePath relativePath) {
			var pathString = GetFullPathString(relativePath);
			return new SystemPath(pathString);
		}

		protected override SystemPath CreatePathFromString (string pathString) {
			return new SystemPath(pathString);
		}
	}

	/// <summary>
	/// Uses '/' regardless of platform.
	/// </summary>
	public class UnityPath : BaseRelativePath<UnityPath> {
		public UnityPath (string pathString) : base(LinuxDirectorySeparator, pathString) { }

		protected override UnityPath CreatePathFromString (string pathString) {
			return new UnityPath(pathString);
		}

		/// <summary>
		/// Joins a RelativePath onto this path the same way the inherited Append does, and still
		/// returns a UnityPath.
		/// </summary>
		public UnityPath Append (RelativePath pathToAppend) {
			var pathString = CombinePathStrings(pathToAppend);
			return new UnityPath(pathString);
		}
	}

    #endregion
}
