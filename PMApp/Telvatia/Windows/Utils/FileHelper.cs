/*
 * Static helpers for files and folders: classifying a file by its extension, copying and clearing
 * directory trees, stripping invalid characters from names, retried read, write and delete, and
 * showing the Microsoft.Win32 open and save dialogs. The three retry methods share one pattern:
 * try the operation, and on any exception use up one attempt and wait 500 ms. When every attempt
 * fails they return null or false instead of throwing. DeleteDirectoryContents relies on
 * TryDeleteFile, and the dialog methods return null when the user does not confirm.
 */
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using System.IO;
using System;

namespace Telvatia.Windows.Utils
{
    public class FileHelper
    {
        public enum FileType
        {
            Unknown,
            Image,
            Video,
            Audio,
            XML,
            ZIP,

        }

        public static FileType GetFileType(string path)
        {
            // The extension is lowercased, so the match ignores case: "Photo.JPG" gives ".jpg" and
            // then Image. A path with no extension gives "" and falls to Unknown.
            switch (Path.GetExtension(path).ToLower())
            {
                case ".bmp":
                case ".jpg":
                case ".jpeg":
                case ".gif":
                case ".png":
                    return FileType.Image;
                case ".mp4":
                case ".mkv":
                case ".avi":
                    return FileType.Video;
                case ".mp3":
                case ".wav":
                    return FileType.Audio;
                case ".xml":
                    return FileType.XML;
                case ".zip":
                    return FileType.ZIP;
                default:
                    return FileType.Unknown;
            }
        }

        public static void DeleteDirectoryContents(string dir)
        {
            // Files are cleared before subdirectories. Each file gets up to 3 attempts, so a
            // locked file can stall for about 1.5 s before the IOException. The directory itself
            // is kept.
            foreach (var item in Directory.GetFiles(dir))
            {
                if (!TryDeleteFile(item, 3))
                    throw new IOException("Could not delete file: " + item);
            }
            foreach (var item in Directory.GetDirectories(dir))
            {
                // Subdirectories are removed recursively in one call with no retry, so any failure
                // here throws straight to the caller.
                Directory.Delete(item, true);
            }
        }

        public static void CopyDir(string source, string target)
        {
            if (!Directory.Exists(target))
                Directory.CreateDirectory(target);

            var dirs = Directory.GetFileSystemEntries(source);
            foreach (var item in dirs)
            {
                var name = Path.GetFileName(item);
                var targetFile = Path.Combine(target, name);
                // Directory entries recurse with the matching target path, which the recursive
                // call creates. Files overwrite any existing copy in the target.
                if (Directory.Exists(item)) CopyDir(item, targetFile);
                else
                {
                    File.Copy(item, targetFile, true);
                }
            }
        }

        public static string RemoveInvalidFilePathCharacters(string filename, string replaceChar)
        {
            string regexSearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            // Both character sets are escaped and joined into one character class, so each invalid
            // character is replaced on its own. For example, "a/b" with "_" gives "a_b".
            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));
            return r.Replace(filename, replaceChar);
        }

        public static string TryReadFile(string path, int maxintents)
        {
            string data = null;
            while (maxintents > 0)
            {
                try
                {
                    data = File.ReadAllText(path);
                    // Setting the counter to 0 ends the loop after the first successful read.
                    maxintents = 0;
                }
                catch (Exception exc)
                {
                    maxintents--;
                    // The wait also runs after the final failed attempt. If maxintents is 0 or
                    // less, no read is tried and null is returned.
                    Thread.Sleep(500);
                }
            }
            return data;
        }

        public static bool TrySaveTXTFile(string path, string content, int maxintents)
        {
            string data = null;
            while (maxintents > 0)
            {
                try
                {
                    // Each attempt replaces the whole file. False means every attempt threw, or
                    // maxintents was 0 or less.
                    File.WriteAllText(path, content);
                    return true;
                }
                catch (Exception exc)
                {
                    maxintents--;
                    Thread.Sleep(500);
                }
            }
            return false;
        }

        public static bool TryDeleteFile(string path, int maxintents)
        {
            bool data = false;
            while (maxintents > 0)
            {
                try
                {
                    File.Delete(path);
                    return true;
                }
                catch (Exception exc)
                {
                    maxintents--;
                    Thread.Sleep(500);
                }
            }
            return data;
        }

        public static string OpenFileDialogo(string Filter)
        {
            OpenFileDialog op = new OpenFileDialog();
            op.Filter = Filter;
            op.Multiselect = false;
            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation.
            // Both false and null give a null result.
            var result = op.ShowDialog();
            if (result == true)
            {
                return op.FileName;
            }
            return null;
        }

        public static OpenFileDialog FullOpenFileDialogo(string Filter)
        {
            OpenFileDialog op = new OpenFileDialog();
            op.Filter = Filter;
            op.Multiselect = false;
            var result = op.ShowDialog();
            if (result == true)
            {
                // Returning the dialog itself lets the caller read more than FileName, such as the
                // chosen filter index.
                return op;
            }
            return null;
        }

        public static string SaveFileDialogo(string Filter)
        {
            SaveFileDialog op = new SaveFileDialog();
            op.Filter = Filter;
            var result = op.ShowDialog();
            if (result == true)
            {
                return op.FileName;
            }
            return null;
        }

        public static SaveFileDialog FullSaveFileDialogo(string Filter)
        {
            SaveFileDialog op = new SaveFileDialog();
            op.Filter = Filter;
            var result = op.ShowDialog();
            if (result == true)
            {
                return op;
            }
            return null;
        }

        public static string CreateDirectory(params string[] paths)
        {
            var dir = Path.Combine(paths);
            if (!Directory.Exists(dir))
            {
                // The path is created only when it is missing, and the combined path is returned
                // either way.
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        public static bool IsDirectory(string path)
        {
            // GetAttributes throws when the path does not exist, so this works only on existing
            // entries.
            FileAttributes attr = File.GetAttributes(path);

            //detect whether its a directory or file
            return (attr & FileAttributes.Directory) == FileAttributes.Directory;
        }
    }
}
