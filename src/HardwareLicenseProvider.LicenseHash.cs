/*
 * Builds a machine fingerprint string from up to six hardware sources in a fixed order: computer
 * system, processor, MAC address, base board, disk serial and system UUID. Each enabled source is
 * MD5-hashed as UTF-16 text, and two chosen digest bytes are formatted and appended, with a
 * separator after every section but the last. A disabled source instead hashes the string built so
 * far. Its section therefore still depends on all earlier ones, and the result has six sections
 * whatever the flags.
 */
using System.ComponentModel;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace Licensing
{
	internal partial class HardwareLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Each flag selects one hardware source; useComputerSystem comes first in the code although
		/// it is the fifth parameter. The same flags on the same hardware must give the same code,
		/// so section order, byte indices and encoding must stay fixed.
		/// </summary>
		internal static string ComputeLicenseHash(bool useProcessor, bool useMac, bool useBaseBoard, bool useDiskSerial, bool useComputerSystem, bool useUuid)
		{
			// The lock is held for the whole build, so concurrent callers run one at a time.
			lock (HashLock)
			{
				string str = "";
				// One MD5 instance serves every section, and each ComputeHash call hashes only its
				// own input. Every digest has 16 bytes, so indices 0 to 15 are valid.
				MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
				// With this flag off, the first section is a fixed table string rather than a
				// hash. It gives the later fallback sections a non-empty seed to hash.
				if (!useComputerSystem)
				{
					str = StringTable.TextLookup.eBS7ZNxD5(2114);
				}
				else
				{
					byte[] numArray = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetComputerSystemInfo()));
					str = numArray[3].ToString(StringTable.TextLookup.eBS7ZNxD5(2092));
					str = str + numArray[11].ToString(StringTable.TextLookup.eBS7ZNxD5(2100)) + StringTable.TextLookup.eBS7ZNxD5(2108);
				}
				// Unlike the other sections, the test is negated here, so the processor branch is
				// the else branch and runs when useProcessor is true.
				if (!useProcessor)
				{
					// Fallback sections take byte pairs that differ from section to section: 6 and
					// 7, then 15 and 7, 2 and 14, 1 and 9, and finally 6 and 8.
					byte[] numArray1 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(str));
					str = string.Concat(str, numArray1[6].ToString(StringTable.TextLookup.eBS7ZNxD5(2150)));
					str = str + numArray1[7].ToString(StringTable.TextLookup.eBS7ZNxD5(2158)) + StringTable.TextLookup.eBS7ZNxD5(2166);
				}
				else
				{
					byte[] numArray2 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetProcessorId()));
					str = str + numArray2[3].ToString(StringTable.TextLookup.eBS7ZNxD5(2128));
					str = str + numArray2[11].ToString(StringTable.TextLookup.eBS7ZNxD5(2136)) + StringTable.TextLookup.eBS7ZNxD5(2144);
				}
				if (useMac)
				{
					byte[] numArray3 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetMacAddress()));
					str = str + numArray3[3].ToString(StringTable.TextLookup.eBS7ZNxD5(2172));
					str = str + numArray3[11].ToString(StringTable.TextLookup.eBS7ZNxD5(2180)) + StringTable.TextLookup.eBS7ZNxD5(2188);
				}
				else
				{
					// Because this hashes str, a change in any earlier section, such as a
					// different processor, also changes this section.
					byte[] numArray4 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(str));
					str = str + numArray4[15].ToString(StringTable.TextLookup.eBS7ZNxD5(2194));
					str = str + numArray4[7].ToString(StringTable.TextLookup.eBS7ZNxD5(2202)) + StringTable.TextLookup.eBS7ZNxD5(2210);
				}
				if (useBaseBoard)
				{
					byte[] numArray5 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetBaseBoardInfo()));
					str = str + numArray5[3].ToString(StringTable.TextLookup.eBS7ZNxD5(2216));
					str = str + numArray5[11].ToString(StringTable.TextLookup.eBS7ZNxD5(2224)) + StringTable.TextLookup.eBS7ZNxD5(2232);
				}
				else
				{
					byte[] numArray6 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(str));
					str = str + numArray6[2].ToString(StringTable.TextLookup.eBS7ZNxD5(2238));
					str = str + numArray6[14].ToString(StringTable.TextLookup.eBS7ZNxD5(2246)) + StringTable.TextLookup.eBS7ZNxD5(2254);
				}
				if (useDiskSerial)
				{
					byte[] numArray7 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetPhysicalDiskSerial()));
					str = str + numArray7[3].ToString(StringTable.TextLookup.eBS7ZNxD5(2260));
					str = str + numArray7[11].ToString(StringTable.TextLookup.eBS7ZNxD5(2268)) + StringTable.TextLookup.eBS7ZNxD5(2276);
				}
				else
				{
					byte[] numArray8 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(str));
					str = str + numArray8[1].ToString(StringTable.TextLookup.eBS7ZNxD5(2282));
					str = str + numArray8[9].ToString(StringTable.TextLookup.eBS7ZNxD5(2290)) + StringTable.TextLookup.eBS7ZNxD5(2298);
				}
				if (useUuid)
				{
					byte[] numArray9 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetSystemUuid()));
					str = str + numArray9[3].ToString(StringTable.TextLookup.eBS7ZNxD5(2304));
					// The final section appends no separator, so the string ends with the last
					// formatted byte.
					str = str + numArray9[11].ToString(StringTable.TextLookup.eBS7ZNxD5(2312));
				}
				else
				{
					byte[] numArray10 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(str));
					str = str + numArray10[6].ToString(StringTable.TextLookup.eBS7ZNxD5(2320));
					str = str + numArray10[8].ToString(StringTable.TextLookup.eBS7ZNxD5(2328));
				}
				return str;
			}
		}
	}
}
