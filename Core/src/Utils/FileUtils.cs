/*
 * Reads text files and inspects directories on the device's file system. ReadAllLines returns a
 * file's lines, dropping any line that contains one of the given characters. HasFiles and
 * CountFiles walk a directory tree looking for files by extension: HasFiles stops at the first hit
 * and CountFiles counts every match.
 */
using System;
using System.IO;

namespace Core.Utils {
    public class FileUtils{
        
        //these will make trouble with SD card or built-in filesystem. they cant be use for display so why break things
        public static char[] InvalidChars = { '/', ':', '*', '?', '\"', '<', '>', '|', '\'' };
        
        public static string[] ReadAllLines(string aPath) {
            return ReadAllLines(aPath, InvalidChars);
        }
        /// <summary>
        /// Collects accepted lines in an array that starts at 100 entries and doubles when full. It
        /// then copies them into an array of exactly the accepted count; the stream is closed once
        /// reading ends.
        /// </summary>
        public static string[] ReadAllLines(string aPath, char[] aInvalidChars) {
            string[] lines = new string[100];
            int index = 0;
            FileStream fs = File.OpenRead(aPath);
            TextReader reader = new StreamReader(fs);
            string line = "";
            while ((line = reader.ReadLine()) != null) {
                if (line.IndexOfAny(aInvalidChars) == -1) {
                    if (index == lines.Length) {
                        string[] grown = new string[lines.Length * 2];
                        Array.Copy(lines, grown, index);
                        lines = grown;
                    }
                    lines[index] = line;
                    index++;
                }
            }
            fs.Close();
            string[] aLines = new string[index];
            for (int i = 0; i < index; i++) {
                aLines[i] = lines[i];
            }
            return aLines;
        }
        
        /// <summary>
        /// Matches when the lowercased entry contains aExtension anywhere, so aExtension must be
        /// lowercase to match, and the test is a substring test, not a suffix test. Subdirectories
        /// are searched only when this directory has no match, and the search stops at the first
        /// match found.
        /// </summary>
        public static bool HasFiles(string aPath, string aExtension) {
            bool result = false;
            if (Directory.Exists(aPath)) {
                foreach (string f in Directory.GetFiles(aPath)) {
                    if (f.ToLower().IndexOf(aExtension) > -1) {
                        result = true;
                        break;
                    }
                }
                string[] paths = null;
                if (!result) {
                    //Determine whether there are any sub dirs.
                    paths = Directory.GetDirectories(aPath);
                    foreach (string d in paths) {
                        result = HasFiles(d, aExtension);
                        if (result) break;
                    }
                    paths = null;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Counts names that end with aExtension, ignoring case, and are longer than it; with
        /// ".txt", "A.TXT" counts but ".txt" alone does not. Subfolders are added only when
        /// aSubFolders is set, and a missing directory counts 0.
        /// </summary>
        public static int CountFiles(string aPath, string aExtension, bool aSubFolders) {
            int res = 0;
            if (Directory.Exists(aPath)) {
                string[] files = Directory.GetFiles(aPath);
                string curFile = "";
                string Extension = aExtension.ToUpper();
                int ExtensionLen = Extension.Length;
                int aLen = aExtension.Length;
                for (int i = 0; i < files.Length; i++) {
                    curFile = files[i];// extension is case insensitive
                    aLen = curFile.Length;
                    if (curFile.Length > ExtensionLen && curFile.Substring(aLen - ExtensionLen).ToUpper().Equals(Extension))
                    {
                        res++;
                    }
                }
                files = null;
                if (aSubFolders) {
                    // Determine whether there are any sub dirs.
                    string[] paths = Directory.GetDirectories(aPath);
                    for (int i = 0; i < paths.Length; i++) {
                        res += CountFiles(paths[i], aExtension, aSubFolders);// check subdirs 
                    }
                    paths = null;
                }
            }
            return res;
        }
        
        /// <summary>
        /// Checks for the file first, so a missing file is not an error.
        /// </summary>
        public static void Delete(string aFilename) {
            if (File.Exists(aFilename)) {
                File.Delete(aFilename);
            }
        }
        
	
    }
}
