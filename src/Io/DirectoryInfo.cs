/*
 * Wraps a System.IO.DirectoryInfo built from a SystemPath, passing attributes through File's
 * converters.
 */
using System.IO;

namespace Lanvivia.Io
{
    public class DirectoryInfo
    {
        private System.IO.DirectoryInfo info;

        public DirectoryInfo(Lanvivia.Io.Path.SystemPath path)
        {
            info = new System.IO.DirectoryInfo(Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path));
        }

        public System.IO.FileAttributes Attributes
        {
            get { return File.ConvertToFileAttributes(info.Attributes); }
            set { info.Attributes = File.ConvertToSystemFileAttributes(value); }
        }

        /// <summary>
        /// Reads the wrapped info's Exists, which System.IO may have cached from an earlier check.
        /// </summary>
        public bool Exists
        {
            get { return info.Exists; }
        }
    }
}
