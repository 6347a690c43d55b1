/*
 * Static wrappers over System.IO.File that accept the framework's SystemPath, turning each into a
 * string through the path manipulator before calling the matching System.IO method. Attribute
 * calls route their values through two converters and rethrow a missing-file error as a
 * FileNotFoundException built from the caught one; other exceptions pass through unchanged.
 */
using System.IO;

namespace Lanvivia.Io
{
    using PathType = Lanvivia.Io.Path.SystemPath;

    public static class File
    {
        /// <summary>
        /// Converts by formatting the flags as their names and parsing them back; combined flags
        /// survive because ToString yields a comma-separated list such as "ReadOnly, Hidden" that
        /// Enum.Parse accepts.
        /// </summary>
        internal static FileAttributes ConvertToSystemFileAttributes(FileAttributes attributes)
        {
            return (FileAttributes)System.Enum.Parse(typeof(FileAttributes), attributes.ToString());
        }

        /// <summary>
        /// Same name round trip as ConvertToSystemFileAttributes.
        /// </summary>
        internal static FileAttributes ConvertToFileAttributes(FileAttributes attributes)
        {
            return (FileAttributes)System.Enum.Parse(typeof(FileAttributes), attributes.ToString());
        }

        public static void SetAttributes(PathType path, System.IO.FileAttributes attributes)
        {
            try {
                System.IO.File.SetAttributes(Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path), ConvertToSystemFileAttributes(attributes));
            } catch (System.IO.FileNotFoundException ex) {
                // Only FileNotFoundException is rewrapped; a missing directory or an access error
                // reaches the caller as the original System.IO exception.
                throw new FileNotFoundException(ex);
            }
        }

        public static FileAttributes GetAttributes(PathType path)
        {
            try {
                return ConvertToFileAttributes(System.IO.File.GetAttributes(Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path)));
            }
            catch (System.IO.FileNotFoundException ex) {
                throw new FileNotFoundException(ex);
            }
        }

        /// <summary>
        /// Returns an open stream that the caller must dispose.
        /// </summary>
        public static FileStream OpenRead(PathType path)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            return System.IO.File.OpenRead(asString);
        }

        public static byte[] ReadAllBytes(PathType path)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            return System.IO.File.ReadAllBytes(asString);
        }

        public static string ReadAllText(PathType path)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            return System.IO.File.ReadAllText(asString);
        }

        /// <summary>
        /// Opens or creates the file and starts at offset 0 without truncating, so writing fewer
        /// bytes than the old length leaves the old tail in place.
        /// </summary>
        public static FileStream OpenWrite(PathType path)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            return System.IO.File.OpenWrite(asString);
        }

        /// <summary>
        /// Creates the file or overwrites all of it.
        /// </summary>
        public static void WriteAllBytes(PathType path, byte[] bytes)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            System.IO.File.WriteAllBytes(asString, bytes);
        }

        /// <summary>
        /// Creates the file if it is missing, otherwise appends.
        /// </summary>
        public static void AppendAllText(PathType path, string text)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            System.IO.File.AppendAllText(asString, text);
        }

        /// <summary>
        /// Returns a writer the caller must dispose; text goes to the end of the file.
        /// </summary>
        public static StreamWriter AppendText(PathType path)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            return System.IO.File.AppendText(asString);
        }

        public static void WriteAllText(PathType path, string text)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            System.IO.File.WriteAllText(asString, text);
        }

        /// <summary>
        /// Creates or truncates the file and returns a writer the caller must dispose.
        /// </summary>
        public static StreamWriter CreateText(PathType path)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            return System.IO.File.CreateText(asString);
        }

        public static bool Exists(PathType path)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            return System.IO.File.Exists(asString);
        }

        /// <summary>
        /// With overwrite false, an existing destination makes System.IO throw instead of replacing
        /// it.
        /// </summary>
        public static void Copy(PathType sourcePath, PathType destinationPath, bool overwrite = false)
        {
            string sourceAsString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(sourcePath);
            string destinationAsString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(destinationPath);
            System.IO.File.Copy(sourceAsString, destinationAsString, overwrite);
        }

        public static void Delete(PathType path)
        {
            string asString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            System.IO.File.Delete(asString);
        }

        /// <summary>
        /// Move does not overwrite; the destination must not already exist.
        /// </summary>
        public static void Move(PathType sourcePath, PathType destinationPath)
        {
            string sourceAsString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(sourcePath);
            string destinationAsString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(destinationPath);
            System.IO.File.Move(sourceAsString, destinationAsString);
        }

        public static void Replace(PathType sourcePath, PathType destinationPath, PathType destinationBackupPath)
        {
            string sourceAsString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(sourcePath);
            string destinationAsString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(destinationPath);

            // A null backup path is passed through as null, so System.IO replaces the destination
            // without keeping a backup.
            if (destinationBackupPath == null) {
                System.IO.File.Replace(sourceAsString, destinationAsString, null);
            } else {
                string destinationBackupAsString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(destinationBackupPath);
                System.IO.File.Replace(sourceAsString, destinationAsString, destinationBackupAsString);
            }
        }
    }
}
