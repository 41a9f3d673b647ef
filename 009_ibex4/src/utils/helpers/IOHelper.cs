/*
 * File-system and path helpers used to resolve resource locations. They build absolute paths from
 * the current directory, split the directory part off a path, test whether a path counts as
 * rooted, and list candidate directories to search. fileLocations builds its list on the first
 * call under a lock and caches it in a static field, so every later call returns the same list
 * object.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logging;
using System;
using System.IO;
using System.Reflection;

namespace ibex4.utils.helpers;

internal class IOHelper
{
    private static ExtendedList<object> _possibleLocations;
    /// <summary>
    /// Serves only as the monitor for the lazy build of _possibleLocations.
    /// </summary>
    private static readonly byte[] _lock = new byte[0];

    private IOHelper()
    {
    }

    /// <summary>
    /// Always appends '/', even where the platform separator is a backslash; C:\work becomes
    /// C:\work/.
    /// </summary>
    public static string currentDir()
    {
        var curdir = Directory.GetCurrentDirectory();
        if (!curdir.EndsWith("/"))
            curdir = curdir + "/";
        return curdir;
    }

    public static string makeRooted(string file)
    {
        if (isPathRooted(file))
            return file;
        var curdir = currentDir();
        if (!curdir.EndsWith("/") && !curdir.EndsWith("\\"))
            curdir = curdir + "/";
        curdir = curdir + file;
        return curdir;
    }

    /// <summary>
    /// Keeps everything up to and including the last '/' or '\'. "a/b/c.png" gives "a/b/", and a
    /// name with no separator gives "".
    /// </summary>
    public static string stripFileNameLeavingPath(string path)
    {
        if (path == null) return null;
        var i1 = path.LastIndexOf("/");
        var i2 = path.LastIndexOf("\\");
        var i = Math.Max(i1, i2);
        path = path.Substring(0, i + 1);
        return path;
    }

    /// <summary>
    /// Returns the first two characters of the current directory, such as "C:" on Windows, or "" if
    /// it is shorter.
    /// </summary>
    public static string currentDrive()
    {
        var curdir = currentDir();
        if (curdir != null && 1 < curdir.Length)
            return curdir.Substring(0, 2);

        return "";
    }

    public static bool isPathRooted(string path)
    {
        if (path == null)
            return false;
        if (path.Length < 1)
            return false;
        var result = Path.IsPathRooted(path);
        if (result) return result;
        if (path.StartsWith("file://")) return true;
        if (path.StartsWith("http")) return true;
        return result;
    }

    public static void deleteFile(string FileName)
    {
        File.Delete(FileName);
    }

    public static bool FileExists(string name)
    {
        return File.Exists(name);
    }

    /// <summary>
    /// Search order: this class's assembly directory, the executing assembly's directory, then the
    /// calling, entry and executing assembly directories, the current directory and the system
    /// directory. Each probe sits in its own empty catch, so a probe that throws only leaves its
    /// entry out.
    /// </summary>
    public static ExtendedList<object> fileLocations()
    {
        lock (_lock)
        {
            if (_possibleLocations == null)
            {
                _possibleLocations = new ExtendedList<object>();
                Assembly asm = null;
                string path = null;
                try
                {
                    asm = Assembly.GetAssembly(typeof(IOHelper));
                    if (asm != null)
                    {
                        path = asm.Location;
                        if (path != null)
                        {
                            var fi = new FileInfo(path);
                            var SomeDir = fi.DirectoryName;
                            _possibleLocations.push_back(SomeDir);
                        }
                    }
                }
                catch
                {
                }

                // This entry is added without the duplicate check the later probes use, and a
                // leading "file:\" is stripped first.
                try
                {
                    var codeBase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    var fileProtocol = "file:\\";
                    if (codeBase.StartsWith(fileProtocol))
                        codeBase = codeBase.Substring(fileProtocol.Length);

                    _possibleLocations.push_back(codeBase);
                    Logger.getLogger().info("codebase path is " + codeBase);
                }
                catch
                {
                }

                try
                {
                    // GetCallingAssembly here is the assembly of whoever called fileLocations, so
                    // the first caller decides this entry for the life of the cache.
                    asm = Assembly.GetCallingAssembly();
                    if (asm != null)
                    {
                        path = asm.Location;
                        if (path != null)
                        {
                            var fi = new FileInfo(path);
                            var SomeDir = fi.DirectoryName;
                            if (!_possibleLocations.Contains(SomeDir))
                                _possibleLocations.push_back(SomeDir);
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    asm = Assembly.GetEntryAssembly();
                    if (asm != null)
                    {
                        path = asm.Location;
                        if (path != null)
                        {
                            var fi = new FileInfo(path);
                            var SomeDir = fi.DirectoryName;
                            if (!_possibleLocations.Contains(SomeDir))
                                _possibleLocations.push_back(SomeDir);
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    asm = Assembly.GetExecutingAssembly();
                    if (asm != null)
                    {
                        path = asm.Location;
                        if (path != null)
                        {
                            var fi = new FileInfo(path);
                            var SomeDir = fi.DirectoryName;
                            if (!_possibleLocations.Contains(SomeDir))
                                _possibleLocations.push_back(SomeDir);
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    path = Environment.CurrentDirectory;
                    if (path != null)
                    {
                        var SomeDir = path;
                        if (!_possibleLocations.Contains(SomeDir))
                            _possibleLocations.push_back(SomeDir);
                    }
                }
                catch
                {
                }

                try
                {
                    path = Environment.SystemDirectory;
                    if (path != null)
                    {
                        var SomeDir = path;
                        if (!_possibleLocations.Contains(SomeDir))
                            _possibleLocations.push_back(SomeDir);
                    }
                }
                catch
                {
                }
            }
        }

        // The cached list itself is returned, so a caller that changes it changes it for all later
        // callers.
        return _possibleLocations;
    }
}
