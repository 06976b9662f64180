/*
 * Builds file-system paths that must stay inside a root folder, reads every file matching a
 * pattern, chooses report output folders and finds per-application data folders. SafePathCombine
 * throws when a combined path leaves its root, and paths under the two common config directories
 * are allowed as exceptions. The assembly-location, report-path and mobile config-directory
 * builders all go through it. Report and application folders are created when needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.FentevoLib.Utils
{
    public static class JDirectory
    {
        //dodaje separator na kraj direktorija ako ga nema
        public static string IncludeTrailingPathSeparator(string DirName)
        {
            // Appends the platform separator only when it is missing, so calling this twice still
            // adds just one.
            string Pathsep = String.Empty + Path.DirectorySeparatorChar;
            string rtnString = (!(DirName.EndsWith(Pathsep))) ? DirName + Path.DirectorySeparatorChar : DirName;
            return rtnString;
        }

        /// <param name="root">Base directory in which the path should stay</param>
        /// <param name="paths">Path part(s) to combine with the root</param>
        /// <returns>Full combined path</returns>
        public static string SafePathCombine(string root, params string[] paths)
        {
            // Root is normalised first so that the prefix comparison below works on resolved
            // absolute paths.
            root = Path.GetFullPath(root);

            // Path.Combine drops everything before a rooted part and GetFullPath resolves "..", so
            // the result can end up anywhere, and the check below is therefore needed.
            string rslt = Path.GetFullPath(Path.Combine(root, Path.Combine(paths)));

            // Accepted results are the root itself, anything under the root followed by a
            // separator (so a sibling folder such as root2 does not pass), and anything starting
            // with either common config directory.
            if (!rslt.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar)
                && rslt != root.TrimEnd(Path.DirectorySeparatorChar)
                && !rslt.StartsWith(FentevoCommonConfigDirectory) && !rslt.StartsWith(FentevoCommonConfigDirectoryMobile))
            {
                throw new ArgumentException("Combined path is outside of root directory! Path: " + rslt);
            }

            return rslt;
        }

        public static string SafePathCombine(Environment.SpecialFolder root, params string[] paths)
        {
            // DoNotVerify returns the folder path even if the folder does not exist.
            return SafePathCombine(Environment.GetFolderPath(root, Environment.SpecialFolderOption.DoNotVerify), paths);
        }



        public static string GetExecutingAssemblyLocation(params string[] paths)
        {
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // This is the directory of the assembly that contains this code, and paths that leave
            // it throw.
            string directory = Path.GetDirectoryName(assembly.Location);

            return SafePathCombine(directory, paths);
        }

        //-----------------------------------------------
        //Metoda vraæa sadržaj fileova u direktoriju path
        //-----------------------------------------------
        //path->	putanja do direktorija u kojem se nalaze zeljeni fileovi
        //searchPattern->	uzorak za pretragu imena fileova
        //-----------------------------------------------
        public static Dictionary<string, byte[]> GetFiles(string path, string searchPattern)
        {
            Dictionary<string, byte[]> rtnBytes = new Dictionary<string, byte[]>();
            // Only the top directory is searched. Keys are bare file names, and each file is read
            // fully into memory.
            foreach (string file in System.IO.Directory.GetFiles(path, searchPattern, SearchOption.TopDirectoryOnly))
            {
                string searchFileName = Path.GetFileName(file);
                byte[] fileAsBytes = System.IO.File.ReadAllBytes(file);

                rtnBytes.Add(searchFileName, fileAsBytes);
            }
            return rtnBytes;
        }

        public static string GetFullPath(ReportCreatorInfo creatorInfo, string directory, string fileName)
        {
            // With no creator info or no directory name, the file goes straight into directory.
            if (string.IsNullOrEmpty(creatorInfo?.DirectoryName))
                return SafePathCombine(directory, fileName);
                        
            // Server-generated reports use a subfolder of directory and all others a subfolder of
            // My Documents. The subfolder is created if missing before the file name is combined
            // under it.
            string rtrn = creatorInfo.ServerGenerated
                ? SafePathCombine(directory, creatorInfo.DirectoryName)
                : SafePathCombine(Environment.SpecialFolder.MyDocuments, creatorInfo.DirectoryName);

            if (!System.IO.Directory.Exists(rtrn))
                System.IO.Directory.CreateDirectory(rtrn);

            return SafePathCombine(rtrn, fileName);
        }

        public static bool IsValidFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;

            string imeBezPutanje = Path.GetFileName(fileName);

            if (imeBezPutanje != fileName)
                return false;

            if (DoesFilenameContainProhibitedCharacters(fileName))
                return false;

            return true;
        }

        public static bool DoesFilenameContainProhibitedCharacters(string formatString)
        {
            // Matches backslash, slash, colon, asterisk, question mark, double quote, angle
            // brackets and pipe.
            string pattern = @"[\\/:*?""<>|]";

            // Check for match
            return Regex.IsMatch(formatString, pattern);
        }

        /// <summary>
        /// CommonApplicationData plus a fixed subfolder. SafePathCombine accepts results under this
        /// path even when they are outside their own root.
        /// </summary>
        public static string FentevoCommonConfigDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fentevo");
        /// <summary>
        /// The combined path lies directly under ApplicationData, so SafePathCombine's prefix test
        /// passes. Its condition then stops before it reads this still-unassigned field.
        /// </summary>
        public static string FentevoCommonConfigDirectoryMobile = SafePathCombine(Environment.SpecialFolder.ApplicationData, "Fentevo");

        public static string GetDefaultFentevoAppDataFolder(bool createIfNotExist, FentevoApplications fentevoApplication)
        {
            string rtn = "";
            List<FentevoApplications> fentevoApplicationsMobile = new List<FentevoApplications>()
            {
                FentevoApplications.FentevoMobile,
                FentevoApplications.FentevoMobileOnline,
                FentevoApplications.FentevoMobilePro
            };

            // Enum.GetName returns null for a value with no named member, such as an out-of-range
            // cast, and that case throws here.
            string fentevoApplicationName = Enum.GetName(typeof(FentevoApplications), fentevoApplication);
            if (fentevoApplicationName == null) throw new ArgumentException("Unable to parse FentevoApplications name: " + fentevoApplication.ToString());

            // The three mobile applications use the per-user ApplicationData path and all others
            // the CommonApplicationData one. The application name then becomes the subfolder.
            if (fentevoApplicationsMobile.Contains(fentevoApplication))
            {
                rtn = FentevoCommonConfigDirectoryMobile;
            }
            else
            {
                rtn = FentevoCommonConfigDirectory;
            }

            rtn = Path.Combine(rtn, fentevoApplicationName);

            // The folder is created only when the caller asks, so otherwise the returned path may
            // not exist.
            if (createIfNotExist && !Directory.Exists(rtn))
            {
                Directory.CreateDirectory(rtn);
            }

            return rtn;
        }

    }
}
