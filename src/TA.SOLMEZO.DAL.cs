/*
 * Builds hardware-derived identifier strings for licensing, and supplies small file, crypto,
 * registry, stream and reflection helpers for the rest of the class. ComputeMachineId takes one
 * hardware identifier, prefixes the product key, hashes the result and formats sixteen bytes into
 * a grouped string stored in ProviderUrl. BuildLicenseKey first refreshes ProviderUrl that way,
 * then applies the same steps to a looked-up string and stores the result in ProviderVersion. The
 * private hardware readers query WMI or native APIs at most once per process and cache the answer
 * in static fields behind Is...Checked flags. Most NoInlining methods cast object arguments and
 * forward one call, so a wrong argument type throws InvalidCastException.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Resources;
using System.ComponentModel;
using TA.SOLMEZO.Common;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Management;

namespace Licensing
{
internal partial class HardwareLicenseProvider : LicenseProvider
{
	/// <summary>
	/// Returns the grouped key and leaves it in ProviderVersion, which every step below reuses as
	/// scratch space; callers that read ProviderVersion while this runs see partial values.
	/// </summary>
	internal static string BuildLicenseKey()
	{
		// Its result is discarded; the call matters only because it recomputes ProviderUrl as a
		// side effect.
		ComputeMachineId();
        ProviderVersion = StringTable.TextLookup.GetString(2336);
        if (ProductKey.Length > 0)
        {
            ProviderVersion = ProductKey + ProviderVersion;
        }
        ProviderVersion = ComputeMd5Hex(ProviderVersion);
		// Encoding.Unicode is UTF-16 little-endian, so each character below U+0100 yields its code
		// followed by a zero byte. The 16 bytes taken below therefore cover the first 8
		// characters, and a hash string shorter than 8 characters would throw
		// IndexOutOfRangeException.
		byte[] array = Encoding.Unicode.GetBytes(ProviderVersion);
		ProviderVersion = "";
		for (int i = 0; i < 16; i++)
		{
            ProviderVersion += array[i].ToString(StringTable.TextLookup.GetString(2420));
		}
        ProviderVersion = StringTable.TextLookup.GetString(2428) + ProviderVersion + StringTable.TextLookup.GetString(2434);
        // Each insert position counts within the string as already changed by the inserts above
        // it, so reordering these lines moves every separator.
        ProviderVersion = ProviderVersion.Insert(9, StringTable.TextLookup.GetString(2440));
        ProviderVersion = ProviderVersion.Insert(14, StringTable.TextLookup.GetString(2446));
        ProviderVersion = ProviderVersion.Insert(19, StringTable.TextLookup.GetString(2452));
        ProviderVersion = ProviderVersion.Insert(24, StringTable.TextLookup.GetString(2458));
		return ProviderVersion;
	}

	/// <summary>
	/// The next hardware source is tried only when the previous call throws; an empty string that
	/// is returned normally is kept. GetBaseBoardInfo catches its own query errors, so it usually
	/// decides the result even when it is empty.
	/// </summary>
	internal static string ComputeMachineId()
	{
		ProviderUrl = "";
		try
		{
			ProviderUrl = GetBaseBoardInfo();
		}
		catch
		{
			try
			{
				ProviderUrl = GetPhysicalDiskSerial();
			}
			catch
			{
				try
				{
					ProviderUrl = GetProcessorId();
				}
				catch
				{
					ProviderUrl = "";
				}
			}
		}
        ProviderUrl += StringTable.TextLookup.GetString(2464);
        // With an empty ProductKey the hashed text depends only on the hardware value plus the
        // looked-up suffix, so every product on the same machine gets the same id.
        if (ProductKey.Length > 0)
        {
            ProviderUrl = ProductKey + ProviderUrl;
        }
        ProviderUrl = ComputeMd5Hex(ProviderUrl);
		byte[] array = Encoding.Unicode.GetBytes(ProviderUrl);
		ProviderUrl = "";
		// As in BuildLicenseKey, only the first 16 UTF-16 bytes of the hash string, which are 8
		// characters, are formatted.
		for (int i = 0; i < 16; i++)
		{
            ProviderUrl += array[i].ToString(StringTable.TextLookup.GetString(2548));
		}
        ProviderUrl = StringTable.TextLookup.GetString(2556) + ProviderUrl + StringTable.TextLookup.GetString(2562);
        ProviderUrl = ProviderUrl.Insert(9, StringTable.TextLookup.GetString(2568));
        ProviderUrl = ProviderUrl.Insert(14, StringTable.TextLookup.GetString(2574));
        ProviderUrl = ProviderUrl.Insert(19, StringTable.TextLookup.GetString(2580));
        ProviderUrl = ProviderUrl.Insert(24, StringTable.TextLookup.GetString(2586));
		return ProviderUrl;
	}

	/// <summary>
	/// Returns the number of bytes written, or 0 when any exception occurs, so callers can't tell a
	/// failed write from writing empty text.
	/// </summary>
	internal static uint WriteNativeFileSafe(string directory, string fileName, string text)
	{
		uint result;
		try
		{
            result = WriteNativeFile(text, directory, fileName);
		}
		catch
		{
			result = 0u;
		}
		return result;
	}

    /// <summary>
    /// Turns every failure, including a missing file, into an empty string.
    /// </summary>
    internal static string ReadNativeFileSafe(string directory, string fileName)
	{
		string result;
		try
		{
            result = ReadNativeFile(directory, fileName);
		}
		catch
		{
			result = "";
		}
		return result;
	}

	/// <summary>
	/// The returned provider holds the imported key, and the caller is responsible for disposing
	/// it.
	/// </summary>
	internal static RSACryptoServiceProvider CreateRsaKeyFromXml(string xml)
	{
		RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider();
		rsaKey.FromXmlString(xml);
		return rsaKey;
	}

    internal static bool VerifyRsaSignature(RSACryptoServiceProvider rsaKey, byte[] rgbHash, byte[] signature)
	{
        // VerifyData hashes the given buffer itself with the named algorithm before checking the
        // signature, so rgbHash must hold the signed data, not a precomputed digest.
        return rsaKey.VerifyData(rgbHash, System.Security.Cryptography.HashAlgorithm.Create(StringTable.TextLookup.GetString(2592)), signature);
	}

	/// <summary>
	/// Holds the whole file in one array, so the length must fit in an int.
	/// </summary>
	internal static byte[] ReadAllBytes(string path)
	{
		byte[] result;
		using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			int offset = 0;
			long length = fileStream.Length;
			int remaining = (int)length;
			result = new byte[remaining];
			int read;
			// Read may return fewer bytes than requested, so the loop advances offset and shrinks
			// remaining until the array is full.
			for (; remaining > 0; remaining -= read)
			{
				read = fileStream.Read(result, offset, remaining);
				offset += read;
			}
		}
		return result;
	}

	public static void WriteAllBytes(string path, byte[] data)
	{
		// FileMode.Create truncates an existing file, so earlier contents are replaced, not
		// appended to.
		using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
		{
			fileStream.Write(data, 0, data.Length);
		}
	}

    private static string ReadNativeFile(string directory, string fileName)
	{
		// The path is directory, then a looked-up separator, then fileName. A handle of
		// uint.MaxValue is the failure value that sends control to the throw below.
		uint handle = CreateFile(directory + StringTable.TextLookup.GetString(2602) + fileName, BitThirtyOneMask, FileShareRead, IntPtr.Zero, OpenExisting, 0U, IntPtr.Zero);
		if (handle != uint.MaxValue)
		{
			uint size = GetFileSize(handle, IntPtr.Zero);
			byte[] array = new byte[size];
			uint bytesRead = 0U;
			// The byte count actually read is ignored, and the whole array sized from GetFileSize
			// is decoded.
			ReadFile(handle, array, size, ref bytesRead, IntPtr.Zero);
			CloseHandle(handle);
			// ASCII decoding turns every byte above 127 into '?'.
			return Encoding.ASCII.GetString(array, 0, array.Length);
		}
		// The directory becomes the exception message, and ReadNativeFileSafe turns this exception
		// into "".
		throw new Exception(directory);
	}

    private static uint WriteNativeFile(string text, string directory, string fileName)
	{
		// Characters outside ASCII are encoded as '?' before writing.
		byte[] bytes = Encoding.ASCII.GetBytes(text);
		uint result = 0U;
		uint handle = CreateFile(directory + StringTable.TextLookup.GetString(2608) + fileName, BitThirtyMask, FileShareWrite, IntPtr.Zero, CreateAlways, 0U, IntPtr.Zero);
		// The handle's validity is not checked first; a failed open surfaces as a failed
		// WriteFile.
		bool written = WriteFile(handle, bytes, (uint)bytes.Length, ref result, IntPtr.Zero);
		CloseHandle(handle);
		if (!written)
		{
			throw new Win32Exception(Marshal.GetLastWin32Error());
		}
		return result;
	}

	/// <summary>
	/// IsProcessorIdChecked is set after the query, even when it threw, so a failed lookup is
	/// cached as "" and never retried.
	/// </summary>
	private static string GetProcessorId()
	{
		if (!IsProcessorIdChecked)
		{
			try
			{
				string text = string.Empty;
                ManagementClass managementClass = new ManagementClass(StringTable.TextLookup.GetString(2614));
				ManagementObjectCollection instances = managementClass.GetInstances();
				foreach (ManagementBaseObject managementBaseObject in instances)
				{
					ManagementObject managementObject = (ManagementObject)managementBaseObject;
					// The loop stops at the first instance whose property text is non-empty.
					// Instances whose property is missing or null throw, are skipped by the empty
					// catch, and the search moves on.
					if (text == string.Empty)
					{
						try
						{
                            text = managementObject.Properties[StringTable.TextLookup.GetString(2648)].Value.ToString();
                            if (text.Length == 0)
                            {
                                text = string.Empty;
                            }
                            else
                            {
                                break;
                            }
                        }
						catch
						{
						}
					}
				}
				ProcessorId = text;
			}
			catch
			{
			}
			IsProcessorIdChecked = true;
		}
		if (ProcessorId == null)
		{
			ProcessorId = "";
		}
		return ProcessorId;
	}

	private static string GetBaseBoardInfo()
	{
		// The flag is set before the query, so a failed query is cached as "" for the rest of the
		// process.
		if (!IsBaseBoardInfoChecked)
		{
			IsBaseBoardInfoChecked = true;
			try
			{
                ManagementObjectCollection instances = GetWmiInstances(StringTable.TextLookup.GetString(2674));
                // The three property values are concatenated, and any property missing on every
                // instance adds "". For example, values "A", "" and "C" give "AC".
                BaseBoardInfo = GetFirstPropertyValue(instances, StringTable.TextLookup.GetString(2708)) + GetFirstPropertyValue(instances, StringTable.TextLookup.GetString(2726)) + GetFirstPropertyValue(instances, StringTable.TextLookup.GetString(2754));
			}
			catch
			{
			}
			if (BaseBoardInfo == null)
			{
				BaseBoardInfo = "";
			}
		}
		return BaseBoardInfo;
	}

	/// <summary>
	/// Prefers the native adapter address and falls back to a WMI scan; the result is cached in
	/// MacAddress.
	/// </summary>
	private static string GetMacAddress()
	{
		if (!IsMacAddressChecked)
		{
			try
			{
				// The enumeration below runs only when GetAdapterAddress finds nothing.
				string text = GetAdapterAddress();
				if (text.Length == 0)
				{
					text = string.Empty;
                    ManagementClass managementClass = new ManagementClass(StringTable.TextLookup.GetString(2782));
					ManagementObjectCollection instances = managementClass.GetInstances();
					foreach (ManagementBaseObject managementBaseObject in instances)
					{
						ManagementObject managementObject = (ManagementObject)managementBaseObject;
						// A value found on an earlier instance ends the scan here, at the top of
						// the next iteration.
						if (text != string.Empty)
						{
							break;
						}
						try
						{
                            // An instance is used only when all four property checks pass. A
                            // missing property, or a failed cast to bool, throws and is swallowed
                            // by the empty catch.
                            if (managementObject[StringTable.TextLookup.GetString(2852)] != null && (bool)managementObject[StringTable.TextLookup.GetString(2874)] && managementObject[StringTable.TextLookup.GetString(2896)] != null && managementObject[StringTable.TextLookup.GetString(2920)].ToString().Length > 0)
                            {
                                text = managementObject[StringTable.TextLookup.GetString(2944)].ToString().ToUpper();
                                // The value is upper-cased and one looked-up substring is removed
                                // throughout, so different separator styles produce the same text.
                                text = text.Replace(StringTable.TextLookup.GetString(2968), "");
                            }
                        }
						catch
						{
						}
					}
				}
				MacAddress = text;
			}
			catch
			{
			}
			IsMacAddressChecked = true;
		}
		if (MacAddress == null)
		{
			MacAddress = "";
		}
		return MacAddress;
	}

	/// <summary>
	/// Returns the first instance's property value that converts to text. Instances where the
	/// property is null throw NullReferenceException, which is caught so the loop moves on. A bad
	/// class name or any query failure yields "".
	/// </summary>
	internal static string GetWmiPropertyValue(string className, string propertyName)
	{
		string result = "";
		try
		{
            ManagementClass managementClass = new ManagementClass(className);
			ManagementObjectCollection instances = managementClass.GetInstances();
			foreach (ManagementBaseObject managementBaseObject in instances)
			{
				ManagementObject managementObject = (ManagementObject)managementBaseObject;
				if (result == "")
				{
					try
					{
                        result = managementObject[propertyName].ToString();
						break;
					}
					catch
					{
						result = "";
					}
				}
			}
		}
		catch
		{
			result = "";
		}
		return result;
	}

	/// <summary>
	/// Works like GetWmiPropertyValue on an existing collection, so one query can serve several
	/// properties; each call enumerates the collection again.
	/// </summary>
	internal static string GetFirstPropertyValue(ManagementObjectCollection collection, string propertyName)
	{
		string result = "";
		try
		{
			foreach (ManagementBaseObject managementBaseObject in collection)
			{
				ManagementObject managementObject = (ManagementObject)managementBaseObject;
				if (result == "")
				{
					try
					{
						result = managementObject[propertyName].ToString();
						break;
					}
					catch
					{
						result = "";
					}
				}
			}
		}
		catch
		{
			result = "";
		}
		return result;
	}

	internal static ManagementObjectCollection GetWmiInstances(string className)
	{
        ManagementClass managementClass = new ManagementClass(className);
		return managementClass.GetInstances();
	}

	/// <summary>
	/// Concatenates four first-found property values, and caches "" if the query throws.
	/// </summary>
	private static string GetComputerSystemInfo()
	{
		if (!IsComputerSystemInfoChecked)
		{
			try
			{
				IsComputerSystemInfoChecked = true;
                ManagementObjectCollection instances = GetWmiInstances(StringTable.TextLookup.GetString(2974));
                ComputerSystemInfo = GetFirstPropertyValue(instances, StringTable.TextLookup.GetString(2998)) + GetFirstPropertyValue(instances, StringTable.TextLookup.GetString(3026)) + GetFirstPropertyValue(instances, StringTable.TextLookup.GetString(3064)) + GetFirstPropertyValue(instances, StringTable.TextLookup.GetString(3090));
			}
			catch
			{
				ComputerSystemInfo = "";
			}
		}
		return ComputerSystemInfo;
	}

	/// <summary>
	/// GetWmiPropertyValue catches its own errors, so the catch here only covers failures from the
	/// lookups.
	/// </summary>
	private static string GetSystemUuid()
	{
		if (!IsSystemUuidChecked)
		{
			try
			{
				IsSystemUuidChecked = true;
                SystemUuid = GetWmiPropertyValue(StringTable.TextLookup.GetString(3108), StringTable.TextLookup.GetString(3154));
			}
			catch
			{
				SystemUuid = "";
			}
		}
		return SystemUuid;
	}

	private static string GetPhysicalDiskSerial()
	{
		if (IsPhysicalDiskSerialChecked)
		{
			return PhysicalDiskSerial;
		}
		// The flag is set before the query, so a failed scan is never retried. Later calls return
		// PhysicalDiskSerial even when this call returned "" without assigning it.
		IsPhysicalDiskSerialChecked = true;
		try
		{
			ArrayList deviceIds = new ArrayList();
            // The first pass collects the device IDs of instances that have two required
            // properties and whose two checked values differ from the looked-up excluded values.
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(StringTable.TextLookup.GetString(3182));
			foreach (ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
			{
				ManagementObject managementObject = (ManagementObject)managementBaseObject;
                if (managementObject[StringTable.TextLookup.GetString(3244)] != null && managementObject[StringTable.TextLookup.GetString(3264)] != null && managementObject[StringTable.TextLookup.GetString(3294)].ToString() != StringTable.TextLookup.GetString(3324) && managementObject[StringTable.TextLookup.GetString(3334)].ToString() != StringTable.TextLookup.GetString(3364))
                {
					deviceIds.Add(managementObject[StringTable.TextLookup.GetString(3376)].ToString());
				}
			}
			managementObjectSearcher = new ManagementObjectSearcher(StringTable.TextLookup.GetString(3396));
			ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
			// The second pass matches each collected ID, in order, against a tag property of the
			// second query's results. The first match with a usable serial wins, is trimmed,
			// cached and returned.
			foreach (string deviceId in deviceIds)
			{
				foreach (ManagementBaseObject mediaBaseObject in managementObjectCollection)
				{
					ManagementObject mediaObject = (ManagementObject)mediaBaseObject;
					if (mediaObject[StringTable.TextLookup.GetString(3466)] != null)
					{
                        string tag = mediaObject[StringTable.TextLookup.GetString(3476)].ToString();
						if (tag == deviceId)
						{
							if (mediaObject[StringTable.TextLookup.GetString(3486)] != null)
							{
								object serial = mediaObject[StringTable.TextLookup.GetString(3514)];
								// A null or empty serial, or one starting with character code 31,
								// ends the search for this device ID only, and the outer loop goes
								// on to the next ID.
								if (serial == null || serial.ToString() == string.Empty || serial.ToString()[0] == Convert.ToChar(31))
								{
									break;
								}
								PhysicalDiskSerial = serial.ToString().Trim();
								return PhysicalDiskSerial;
							}
						}
					}
				}
			}
		}
		catch
		{
			// After an exception the cache holds "", which later calls return.
			PhysicalDiskSerial = "";
		}
		return "";
	}

	/// <summary>
	/// Takes the first instance value that passes every filter, then keeps only the part after the
	/// last backslash; the result is cached.
	/// </summary>
	private static string GetPnpDeviceId()
	{
		if (!IsPnpDeviceIdChecked)
		{
			IsPnpDeviceIdChecked = true;
			try
			{
				string text = string.Empty;
                ManagementClass managementClass = new ManagementClass(StringTable.TextLookup.GetString(3542));
				ManagementObjectCollection instances = managementClass.GetInstances();
				foreach (ManagementBaseObject managementBaseObject in instances)
				{
					ManagementObject managementObject = (ManagementObject)managementBaseObject;
					try
					{
                        if (text == string.Empty && managementObject.Properties[StringTable.TextLookup.GetString(3576)] != null && managementObject.Properties[StringTable.TextLookup.GetString(3602)].Value != null)
                        {
							text = managementObject.Properties[StringTable.TextLookup.GetString(3628)].Value.ToString();
							// The candidate is cleared if it contains a looked-up marker, or if
							// either of two other properties equals a looked-up excluded value; a
							// cleared candidate lets the loop try the next instance.
							if (text.Length > 0 && text.IndexOf(StringTable.TextLookup.GetString(3654)) >= 0)
							{
								text = "";
							}
							if (managementObject.Properties[StringTable.TextLookup.GetString(3672)] != null && managementObject.Properties[StringTable.TextLookup.GetString(3702)].Value != null)
							{
                                if (managementObject.Properties[StringTable.TextLookup.GetString(3732)].Value.ToString() == StringTable.TextLookup.GetString(3762))
                                {
									text = "";
								}
								if (managementObject.Properties[StringTable.TextLookup.GetString(3772)].Value.ToString() == StringTable.TextLookup.GetString(3802))
                                {
									text = "";
								}
							}
							if (text.Length == 0)
							{
								text = string.Empty;
							}
							else
							{
								break;
							}
						}
					}
					catch
					{
					}
				}
				if (text == string.Empty)
				{
					text = "";
				}
				PnpDeviceId = text;
				if (PnpDeviceId.Length > 0)
				{
					// Splitting on backslash and taking the last part turns "X\Y\Z" into "Z". Text
					// with no backslash is kept whole.
					string[] parts = PnpDeviceId.Split(new char[]
					{
						'\\'
					});
					PnpDeviceId = parts[parts.Length - 1];
				}
			}
			catch
			{
				PnpDeviceId = "";
			}
		}
		return PnpDeviceId;
	}

	/// <summary>
	/// Not cached, so each call queries the adapters again. Failures of any kind give "".
	/// </summary>
	internal static string GetAdapterAddress()
	{
		string text = string.Empty;
		try
		{
            long size = Marshal.SizeOf(typeof(AdapterInfo));
			IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(size));
			// The first call uses a buffer sized to one AdapterInfo. On status 111 the
			// buffer is grown to the size the call wrote back into size, and the call is made once
			// more.
			int status = GetAdaptersInfo(buffer, ref size);
			if (status == 111)
			{
				buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(size));
				status = GetAdaptersInfo(buffer, ref size);
			}
			if (status == 0)
			{
                // Only the first structure in the buffer is read. AddressLength bytes of Address are
                // formatted, each with the looked-up format.
                AdapterInfo adapter = (AdapterInfo)Marshal.PtrToStructure(buffer, typeof(AdapterInfo));
                for (int i = 0; i < adapter.AddressLength; i++)
				{
                    // For example, an AddressLength of 6 yields six formatted bytes joined with no
                    // separator.
                    text += adapter.Address[i].ToString(StringTable.TextLookup.GetString(3814));
                }
				Marshal.FreeHGlobal(buffer);
			}
			else
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
		catch
		{
		}
		if (text == string.Empty)
		{
			text = "";
		}
		return text;
	}

	private uint bitMask = 1u;

	public HardwareLicenseProvider()
	{
	}

	/// <summary>
	/// Returns true unconditionally; no check is made here.
	/// </summary>
	internal static bool IsLicensed()
	{
		return true;
	}

	/// <summary>
	/// Returns false unconditionally.
	/// </summary>
	internal static bool IsRevoked()
	{
		return false;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetAssemblyFullName(object assembly)
	{
		return ((Assembly)assembly).FullName;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetSortedListValue(object list, object key)
	{
		return ((SortedList)list)[key];
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
	internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
	{
		return Type.GetTypeFromHandle(handle);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetReferencedAssemblies(object assembly)
	{
		return ((Assembly)assembly).GetReferencedAssemblies();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetAssemblyName(object assembly)
	{
		return ((Assembly)assembly).GetName();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetAssemblyNameText(object assemblyName)
	{
		return ((AssemblyName)assemblyName).FullName;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool StringEquals(object left, object right)
	{
		// Casting both sides to string selects string's == operator, so this compares text values,
		// not references; two nulls compare equal.
		return (string)left == (string)right;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetManifestResourceStream(object assembly, object name)
	{
		// Returns null when the assembly has no resource with that name.
		return ((Assembly)assembly).GetManifestResourceStream((string)name);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetReaderBaseStream(object reader)
	{
		return ((BinaryReader)reader).BaseStream;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void SetStreamPosition(object stream, long position)
	{
		((Stream)stream).Position = position;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static long GetStreamLength(object stream)
	{
		return ((Stream)stream).Length;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ReadBinaryBytes(object reader, int count)
	{
		// Returns fewer than count bytes when the stream ends first, so callers must check the
		// array length.
		return ((BinaryReader)reader).ReadBytes(count);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetLicenseKeyBoxed()
	{
		// Recomputes both ProviderUrl and ProviderVersion on every call.
		return BuildLicenseKey();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ConcatTwoStrings(object first, object second)
	{
		return (string)first + (string)second;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool CheckEnvironment()
	{
		return IsLegacyWindows();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object OpenRegistrySubKey(object key, object name, bool writable)
	{
		// RegistryKey.OpenSubKey returns null when the subkey does not exist, so callers must
		// check for null before using the result.
		return ((RegistryKey)key).OpenSubKey((string)name, writable);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetRegistryValue(object key, object name)
	{
		// Returns null when the value name is absent.
		return ((RegistryKey)key).GetValue((string)name);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool VerifyCipherText(object encryptor, object text, object data, object key)
	{
		return ((AesEncryptor)encryptor).Verify((string)text, (byte[])data, (byte[])key);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object DecodeString(object value)
    {
        return StringTable.TextLookup.Decode(value);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static int GetStringLength(object text)
	{
		return ((string)text).Length;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool FileExists(object path)
	{
		return File.Exists((string)path);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetDirectoryName(object path)
	{
		return Path.GetDirectoryName((string)path);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ReadNativeFileBoxed(object directory, object fileName)
	{
		// File errors never propagate here; they come back as "".
		return ReadNativeFileSafe((string)directory, (string)fileName);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetFolderPath(Environment.SpecialFolder folder)
	{
		return Environment.GetFolderPath(folder);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ConcatThreeStrings(object first, object second, object third)
	{
		return (string)first + (string)second + (string)third;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetUnicodeEncoding()
	{
		return Encoding.Unicode;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ReadFileBytes(object path)
	{
		return ReadAllBytes((string)path);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetEncodingString(object encoding, object bytes)
	{
		return ((Encoding)encoding).GetString((byte[])bytes);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static int GetTickCount()
	{
		// Environment.TickCount counts milliseconds since system start and wraps to negative after
		// about 24.9 days, so differences must allow for wrap-around.
		return Environment.TickCount;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object CreateRegistrySubKey(object key, object name)
	{
		// Opens the subkey when it already exists, otherwise creates it, with write access in
		// either case.
		return ((RegistryKey)key).CreateSubKey((string)name);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object EncryptBytes(object encryptor, object data, object key)
	{
		return ((AesEncryptor)encryptor).Encrypt((byte[])data, (byte[])key);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void SetRegistryValue(object key, object name, object value)
	{
		((RegistryKey)key).SetValue((string)name, value);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CloseRegistryKey(object key)
	{
		((RegistryKey)key).Close();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static uint WriteNativeFileBoxed(object directory, object fileName, object text)
	{
		// Returns 0 on any failure, the same as when empty text is written.
		return WriteNativeFileSafe((string)directory, (string)fileName, (string)text);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetEncodedBytes(object encoding, object text)
	{
		return ((Encoding)encoding).GetBytes((string)text);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void WriteStreamBytes(object stream, object buffer, int offset, int count)
	{
		((Stream)stream).Write((byte[])buffer, offset, count);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CloseStream(object stream)
	{
		((Stream)stream).Close();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void SetCipherMode(object algorithm, CipherMode ciphermode)
	{
		((SymmetricAlgorithm)algorithm).Mode = ciphermode;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object CreateEncryptor(object algorithm, object key, object iv)
	{
		return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetAsciiEncoding()
	{
		return Encoding.ASCII;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ComputeLicenseHashBoxed(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth)
	{
		return ComputeLicenseHash(first, second, third, fourth, fifth, sixth);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void FlushCryptoStream(object stream)
	{
		((CryptoStream)stream).FlushFinalBlock();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetMemoryStreamBytes(object stream)
	{
		// ToArray copies the whole stream contents regardless of the current Position.
		return ((MemoryStream)stream).ToArray();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ToBase64Text(object bytes)
	{
		return Convert.ToBase64String((byte[])bytes);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object FromBase64Text(object text)
	{
		// Throws FormatException when the text is not valid Base64.
		return Convert.FromBase64String((string)text);
	}
}
}
