/*
 * Static wrappers over System.IO.Directory that take the framework's SystemPath, turn it into a
 * string through the path manipulator, and turn returned path strings back into SystemPath arrays.
 * Its own SearchOption enum is mapped by name onto the System.IO one.
 */
using System.IO;

using PathType = Lanvivia.Io.Path.SystemPath;

namespace Lanvivia.Io
{
    public static class Directory
    {
        /// <summary>
        /// Declared in the opposite order to System.IO.SearchOption, so the numbers differ:
        /// AllDirectories is 0 here but 1 there; values are translated by name in
        /// ConvertSearchOption rather than cast.
        /// </summary>
        public enum SearchOption : int
        {
            AllDirectories,
            TopDirectoryOnly
        }

        private static System.IO.SearchOption ConvertSearchOption(SearchOption searchOption)
        {
            switch (searchOption) {
                case SearchOption.AllDirectories:
                    return System.IO.SearchOption.AllDirectories;

                case SearchOption.TopDirectoryOnly:
                    return System.IO.SearchOption.TopDirectoryOnly;

                // Any other value, such as (SearchOption)5, throws InvalidOperationException.
                default:
                    throw new System.InvalidOperationException("Unexpected search option");
            }
        }

        public static void EnsureExists(PathType path)
        {
            // Checks first, so an existing directory is left as it is.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        public static bool Exists(PathType path)
        {
            string directory = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            return System.IO.Directory.Exists(directory);
        }

        public static void CreateDirectory(PathType path)
        {
            string directory = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            System.IO.Directory.CreateDirectory(directory);
        }        

        /// <summary>
        /// Non-recursive: System.IO refuses to delete a directory that still has contents.
        /// </summary>
        public static void Delete(PathType path)
        {
            string directory = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            System.IO.Directory.Delete(directory);
        }

        public static void Delete(PathType path, bool recursive)
        {
            string directory = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            System.IO.Directory.Delete(directory, recursive);
        }


        /// <summary>
        /// Keeps order and length; an empty result gives an empty array.
        /// </summary>
        private static PathType[] CreatePathsFromStrings(string[] strings)
        {
            int count = strings.Length;

            PathType[] pathList = new PathType[count];

            for (int i = 0; i < count; ++i)
                pathList[i] = new PathType(strings[i]);

            return pathList;
        }
        public static PathType[] GetDirectories(PathType path)
        {
            string directoryPathString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            string[] directoriesStrings = System.IO.Directory.GetDirectories(directoryPathString);
            return CreatePathsFromStrings(directoriesStrings);
        }

        /// <summary>
        /// Defaults to the top directory only, the same default System.IO uses.
        /// </summary>
        public static PathType[] GetDirectories(PathType path, string searchPattern, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            string directoryPathString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            string[] directoriesStrings = System.IO.Directory.GetDirectories(directoryPathString, searchPattern, ConvertSearchOption(searchOption));
            return CreatePathsFromStrings(directoriesStrings);
        }

        public static PathType[] GetFiles(PathType path)
        {
            string directoryPathString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            string[] filesStrings = System.IO.Directory.GetFiles(directoryPathString);
            return CreatePathsFromStrings(filesStrings);
        }

        /// <summary>
        /// searchPattern follows System.IO wildcard rules; for example "*.txt" with AllDirectories
        /// also searches every subfolder.
        /// </summary>
        public static PathType[] GetFiles(PathType path, string searchPattern, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            string directoryPathString = Lanvivia.Io.Path.BasePath.Manipulator.GetAsString(path);
            string[] filesStrings = System.IO.Directory.GetFiles(directoryPathString, searchPattern, ConvertSearchOption(searchOption));
            return CreatePathsFromStrings(filesStrings);
        }
    }    
}
