/*
 * Declares the state and native imports for a LicenseProvider subclass: numeric constants, lock
 * objects, sorted-list caches, key and signature byte arrays, and cached hardware strings. Every
 * field except the five adapterSeed values is static, so all instances in a process share one
 * copy. The kernel32 file imports pass raw handles as uint and take the sharing and creation
 * constants declared here.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text;
using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace Licensing
{
    [DesignTimeVisible(false)]
    internal partial class HardwareLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// 256^4 is 2^32 = 4294967296, and halving it gives 2^31. Multiplying by this constant
        /// therefore divides a value by 2147483648.
        /// </summary>
        private const double ReciprocalOfTwoTo31 = 1.0 / (256.0 * 256.0 * 256.0 * 256.0 / 2.0);
        /// <summary>
        /// This is the same product without halving, so the constant is 1/4294967296.
        /// </summary>
        private const double ReciprocalOfTwoTo32 = 1.0 / (256.0 * 256.0 * 256.0 * 256.0);
        private const uint HashSeedOne = 0x32378FC7;
        private const uint HashSeedTwo = 0xD55F8767;
        private const uint HashSeedThree = 0x104AA1AD;
        /// <summary>
        /// This is bit 30, counting from zero; 0x80000000 below is bit 31, the top bit of a uint.
        /// </summary>
        private const uint BitThirtyMask = 0x40000000;
        private const uint BitThirtyOneMask = 0x80000000;
        /// <summary>
        /// These values match the Win32 FILE_SHARE_READ and FILE_SHARE_WRITE flags, and ORing them
        /// gives 3 for shared read and write.
        /// </summary>
        private const uint FileShareRead = 1;
        private const uint FileShareWrite = 2;
        /// <summary>
        /// The values 1 to 4 match the Win32 CREATE_NEW, CREATE_ALWAYS, OPEN_EXISTING and
        /// OPEN_ALWAYS creation dispositions that CreateFile accepts.
        /// </summary>
        private const uint CreateNew = 1;
        private const uint CreateAlways = 2;
        private const uint OpenExisting = 3;
        private const uint OpenAlways = 4;
        /// <summary>
        /// Both lock objects are static, so locking on either one serializes code across every
        /// instance, not only within one object.
        /// </summary>
        internal static object ProviderLock = new object();
        internal static object HashLock = new object();
        /// <summary>
        /// A SortedList keeps its entries ordered by key and throws if Add receives a key that is
        /// already present.
        /// </summary>
        private static SortedList LicenseCache;
        private static SortedList KeyCache;
        private static bool IsLicenseValidated = false;
        private static bool IsKeyLoaded = false;
        internal static byte[] PublicKeyBytes;
        /// <summary>
        /// These are instance fields, unlike the rest of the state, so each provider object keeps
        /// its own five values.
        /// </summary>
        private uint adapterSeedOne;
        private uint adapterSeedTwo;
        private uint adapterSeedThree;
        private uint adapterSeedFour;
        private uint adapterSeedFive;
        internal static byte[] LicenseBlob;
        internal static byte[] SignatureBytes;
        internal static string ProductKey = "";

        private static string HardwareId;
        internal static string ProviderVersion;
        internal static string ProviderUrl;
        private static string ProcessorId;

        /// <summary>
        /// Each cached hardware string from here down has its own static Checked flag. The flag can
        /// mark a lookup as done even when the string stays null.
        /// </summary>
        private static bool IsProcessorIdChecked = false;
        private static string BaseBoardInfo;
        private static bool IsBaseBoardInfoChecked = false;
        private static string MacAddress;
        private static bool IsMacAddressChecked = false;
        private static string ComputerSystemInfo;
        private static bool IsComputerSystemInfoChecked = false;
        private static string SystemUuid;
        private static bool IsSystemUuidChecked = false;
        private static string PhysicalDiskSerial;
        private static bool IsPhysicalDiskSerialChecked = false;
        private static string PnpDeviceId;

        private static bool IsPnpDeviceIdChecked = false;

        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(IntPtr hWnd, bool enable);
        /// <summary>
        /// Win32 writes at most size characters into fileName, so the StringBuilder's capacity must
        /// be at least size.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
        public static extern uint GetModuleFileName([In] IntPtr hModule, [Out] StringBuilder fileName, [In, MarshalAs(UnmanagedType.U4)] int size);
        [DllImport("kernel32.dll", EntryPoint = "TerminateProcess", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool TerminateProcess(IntPtr processHandle, int exitCode);
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern IntPtr GetCurrentProcess();
        [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
        private static extern uint GetFileSize(uint fileHandle, IntPtr fileSizeHigh);
        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        private static extern uint ReadFile(uint fileHandle, byte[] buffer, uint bytesToRead, ref uint bytesRead, IntPtr overlapped);

        /// <summary>
        /// This overload returns the handle as a uint, which matches the handle parameter of
        /// GetFileSize, ReadFile, WriteFile and CloseHandle. The IntPtr overload below differs in
        /// its parameter types, so C# picks between the two from the argument types.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern uint CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);
        [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
        private static extern IntPtr CreateFile(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);
        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        private static extern bool WriteFile(uint fileHandle, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandle(uint handle);

        /// <summary>
        /// When the buffer is too small, GetAdaptersInfo writes the required size to bufferLength.
        /// The usual pattern is to call it once for the size, allocate that much, and then call it
        /// again.
        /// </summary>
        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
        internal static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);
    }
}
