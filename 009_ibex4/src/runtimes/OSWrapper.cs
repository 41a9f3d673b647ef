/*
 * Exposes the runtime's OperatingSystem checks for Windows and Linux as static methods.
 */
using System;

namespace ibex4.runtimes
{
    public class OSWrapper
    {
        public static bool IsWindows() => OperatingSystem.IsWindows();
        public static bool IsLinux() => OperatingSystem.IsLinux();
    }
}
