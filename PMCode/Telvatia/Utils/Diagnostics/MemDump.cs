/*
 * Writes a minidump of the running process to a timestamped file through MiniDumpWriteDump in
 * dbghelp.dll. Write builds the path, opens the file, takes the current process handle and id, and
 * returns the native call's success flag.
 */
using System;
using System.IO;

namespace Telvatia.Utils.Diagnostics
{
    public static class MemDump
    {
        /// <summary>
        /// Each member is a single bit, so members combine with OR; the default in Write is 1 | 32
        /// | 256 = 289.
        /// </summary>
        [Flags]
        public enum MINIDUMP_TYPE
        {
            MiniDumpNormal = 0,
            MiniDumpWithDataSegs = 1,
            MiniDumpWithFullMemory = 2,
            MiniDumpWithHandleData = 4,
            MiniDumpFilterMemory = 8,
            MiniDumpScanMemory = 16,
            MiniDumpWithUnloadedModules = 32,
            MiniDumpWithIndirectlyReferencedMemory = 64,
            MiniDumpFilterModulePaths = 128,
            MiniDumpWithProcessThreadData = 256,
            MiniDumpWithPrivateReadWriteMemory = 512,
            MiniDumpWithoutOptionalData = 1024,
            MiniDumpWithFullMemoryInfo = 2048,
            MiniDumpWithThreadInfo = 4096,
            MiniDumpWithCodeSegs = 8192
        }

        [System.Runtime.InteropServices.DllImport("dbghelp.dll", EntryPoint = "MiniDumpWriteDump", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, Microsoft.Win32.SafeHandles.SafeFileHandle hFile, uint dumpType, IntPtr expParam, IntPtr userStreamParam, IntPtr callbackParam);
        public static bool Write(string directory, string filename, MINIDUMP_TYPE options = MINIDUMP_TYPE.MiniDumpWithDataSegs | MINIDUMP_TYPE.MiniDumpWithUnloadedModules | MINIDUMP_TYPE.MiniDumpWithProcessThreadData)
        {
            // With filename app the name is app_, then the local time as yyyyMMdd-HHmmss, then
            // .dmp, so two dumps in the same second share a name and FileMode.Create overwrites
            // the earlier one.
            string path = Path.Combine(directory,filename+"_"+DateTime.Now.ToString("yyyyMMdd-HHmmss")+".dmp");
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Write))
            {
                System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess();
             
                IntPtr processHandle = proc.Handle;
                uint processId = (uint)proc.Id;

                // The three zero pointers pass no exception data, user streams or callback; after
                // false, Marshal.GetLastWin32Error gives the cause because SetLastError is set.
                return MiniDumpWriteDump(processHandle, processId, fs.SafeFileHandle, (uint)options, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
        }
    }
}
