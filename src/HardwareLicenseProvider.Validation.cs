/*
 * Checks a hardware-bound licence and holds the helpers it uses. GetLicense takes ProviderLock and
 * calls ValidateLicense. ValidateLicense builds a machine key in BuildLicenseKey from MD5 hashes
 * of the selected hardware readings, finds the licence file through BuildLicenseMessage and
 * GetLicenseDirectory, and grants a licence only if the file's bytes are a valid RSA signature
 * over the key. The same class also carries an xorshift-style random generator, whose Next methods
 * all advance the four shared adapterSeed words set by Seed. The remaining helpers read assembly
 * attributes, test the Windows version, show messages and locate the entry executable.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;

namespace Licensing
{
	internal partial class HardwareLicenseProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			// While IsLicenseValidated is set, another call is inside ValidateLicense, so this
			// call returns a stub with an empty key at once instead of validating again.
			if (IsLicenseValidated) return new LicenseStub(this, (string)"");
			IsLicenseValidated = true;
			License license;
			// ProviderLock serializes GetLicense calls, because ValidateLicense writes the
			// instance fields ProductKey, SignatureBytes and LicenseBlob.
			lock (ProviderLock)
			{
				try
				{
					// All hardware flags are false and the public key is null here, so
					// ValidateLicense never reaches the signature check. It returns null, or
					// throws a LicenseException when allowExceptions is true.
					license = ValidateLicense(context, type, instance, allowExceptions, false, false, false, (string)"", (string)"", (string)null, false, false, false);
				}
				finally
				{
					// The flag is cleared after validation, whether it grants, refuses or throws,
					// so the guard covers the whole ValidateLicense call and no more.
					IsLicenseValidated = false;
				}
				return license;
			}
		}

		/// <summary>
		/// Grants a licence only when a public key is given, the licence file exists and its bytes
		/// are a signature of this machine's key. Anything that fails on the way counts as no
		/// licence.
		/// </summary>
		internal License ValidateLicense(LicenseContext context, Type type, object instance, bool allowExceptions, bool useProcessor, bool useMac, bool useBaseBoard, string licenseSuffix, string productKey, string publicKeyXml, bool usePnpDevice, bool useComputerSystem, bool useUuid)
		{
			try
			{
				ProductKey = productKey;
				// The key must be built with the same flags used when the licence file was signed,
				// or the signature check below fails.
				string key = BuildLicenseKey(useProcessor, useMac, useBaseBoard, usePnpDevice, useComputerSystem, useUuid);
				string path = BuildLicenseMessage(licenseSuffix);
				if (publicKeyXml != null && File.Exists(path))
				{
					// The whole file is taken as the signature; the signed message is the UTF-16
					// encoding of the key, so both sides must use Encoding.Unicode.
					SignatureBytes = ReadAllBytes(path);
					LicenseBlob = Encoding.Unicode.GetBytes(key);
					// The granted licence carries the machine key it was checked against.
					if (VerifyRsaSignature(CreateRsaKeyFromXml(publicKeyXml), LicenseBlob, SignatureBytes)) return new LicenseStub(this, key);
				}
			}
			catch
			{
			}
			// Every failure reaches this point: a null public key, a missing file, a signature
			// mismatch, or an exception swallowed above.
			if (allowExceptions) throw new LicenseException(type, instance);
			return null;
		}

		/// <summary>
		/// The flag is set before the call, so later calls return at once even if the first one
		/// threw. With a null public key and allowExceptions true, that first call ends in a
		/// LicenseException thrown to the caller. The boxed true in the third position is the
		/// instance argument.
		/// </summary>
		internal static void EnsureInitialized()
		{
			if (!IsKeyLoaded)
			{
				IsKeyLoaded = true;
				new HardwareLicenseProvider().ValidateLicense(
					(LicenseContext)null, 
					typeof (HardwareLicenseProvider),
					true, true, false, false, false, 
					"", "", null, false, false, false);
			}
		}

		/// <summary>
		/// The result joins the licence directory with the assembly's simple name, a table string
		/// and the suffix, and ValidateLicense uses it as the licence file path.
		/// </summary>
		internal static String BuildLicenseMessage(string suffix)
		{
			string directory = GetLicenseDirectory(LicenseManager.CurrentContext);
			return string.Format((string)StringTable.TextLookup.GetString(240), directory, typeof (HardwareLicenseProvider).Assembly.GetName().Name + (string)StringTable.TextLookup.GetString(266) + suffix);
		}

		internal static string BuildTempFileName(string suffix)
		{
			// Builds a name of the same shape as BuildLicenseMessage, but under the user's temp
			// folder.
			return string.Format((string)StringTable.TextLookup.GetString(272), Path.GetTempPath(), typeof (HardwareLicenseProvider).Assembly.GetName().Name + (string)StringTable.TextLookup.GetString(298) + suffix);
		}

		internal static string ComputeMd5Hex(string text)
		{
			// Null or empty input returns an empty string without hashing.
			if (text==null || text.Length == 0) return String.Empty;
			MD5 md5 = new MD5CryptoServiceProvider();
			// Encoding.Default follows the system ANSI code page, so non-ASCII text can hash
			// differently on machines with other code pages.
			byte[] bytes = Encoding.Default.GetBytes(text);
			byte[] hash = md5.ComputeHash(bytes);
			
			// BitConverter.ToString gives uppercase hex pairs joined by hyphens; the table string
			// is then removed from that text.
			string hex = BitConverter.ToString(hash).Replace((string)StringTable.TextLookup.GetString(304), String.Empty);
			return hex;
		}

		internal static string GetLicenseDirectory(LicenseContext context)
		{
			string directory = null;
			// At design time a type resolution service can give the assembly's real path, and that
			// path wins over CodeBase.
			if (context != null)
			{
				System.ComponentModel.Design.ITypeResolutionService resolver = (System.ComponentModel.Design.ITypeResolutionService)context.GetService(typeof (System.ComponentModel.Design.ITypeResolutionService));
				if (resolver != null) directory = Path.GetDirectoryName(resolver.GetPathOfAssembly(typeof (HardwareLicenseProvider).Assembly.GetName()));
			}
			if (directory != null) return directory;
			directory = typeof (HardwareLicenseProvider).Assembly.CodeBase;
			// Replace removes every occurrence of the table string, not only the leading one;
			// without the prefix, the module's full file path is used instead.
			if (directory.StartsWith((string)StringTable.TextLookup.GetString(310))) directory = directory.Replace((string)StringTable.TextLookup.GetString(330), String.Empty);
			else directory = typeof (HardwareLicenseProvider).Module.FullyQualifiedName;
			return Path.GetDirectoryName(directory);
		}

		internal void Seed(int seed)
		{
			// Only the first state word comes from the seed; the other three are fixed constants,
			// so equal seeds give equal sequences.
			adapterSeedOne = (uint)seed;
			adapterSeedTwo = HashSeedOne;
			adapterSeedThree = HashSeedTwo;
			adapterSeedFour = HashSeedThree;
		}

		internal int NextRaw()
		{
			// One xorshift step: shift left 11 on the oldest word, shift right 19 on the newest
			// word and shift right 8 on the temporary, then rotate the four words.
			uint result, t = adapterSeedOne ^ (adapterSeedOne << 11);
			adapterSeedOne = adapterSeedTwo;
			adapterSeedTwo = adapterSeedThree;
			adapterSeedThree = adapterSeedFour;
			adapterSeedFour = (adapterSeedFour ^ (adapterSeedFour >> 19)) ^ (t ^ (t >> 8));
			result = adapterSeedFour & 0x7FFFFFFF;
			// Drawing again when the value is 0x7FFFFFFF keeps results in 0 through 2147483646.
			if (result == 0x7FFFFFFF) return NextRaw();
			return (int)result;
		}

		internal int NextBelow(int maxValue)
		{
			// Zero is allowed and gives 0; any negative bound throws.
			if (maxValue < 0) throw new Exception((string)StringTable.TextLookup.GetString(350) + maxValue + (string)StringTable.TextLookup.GetString(376));
			uint t = adapterSeedOne ^ (adapterSeedOne << 11);
			adapterSeedOne = adapterSeedTwo;
			adapterSeedTwo = adapterSeedThree;
			adapterSeedThree = adapterSeedFour;
			return (int)(ReciprocalOfTwoTo31 * ((adapterSeedFour = (adapterSeedFour ^ (adapterSeedFour >> 19)) ^ (t ^ (t >> 8))) & 0x7FFFFFFF) * maxValue);
		}

		internal int NextRange(int minValue, int maxValue)
		{
			int result = NextRangeCore(minValue, maxValue);
			// Any result outside minValue..maxValue is replaced by maxValue.
			if (result < minValue || result > maxValue) return maxValue;
			return result;
		}

		private int NextRangeCore(int minValue, int maxValue)
		{
			if (minValue > maxValue) throw new Exception((string)StringTable.TextLookup.GetString(428));
			uint t = adapterSeedOne ^ (adapterSeedOne << 11);
			adapterSeedOne = adapterSeedTwo;
			adapterSeedTwo = adapterSeedThree;
			adapterSeedThree = adapterSeedFour;
			// Example: minValue -2000000000 and maxValue 2000000000 give a true span of
			// 4000000000, which wraps in int to -294967296, so the long branch below is taken.
			int range = maxValue - minValue;
			// For an overflowed range the full 32-bit word is used with the difference and the
			// sum taken in long, so the span is not lost.
			if (range < 0)  return (int)(minValue + (long)(ReciprocalOfTwoTo32 * (adapterSeedFour = (adapterSeedFour ^ (adapterSeedFour >> 19)) ^ (t ^ (t >> 8))) * ((long)maxValue - (long)minValue)));			
			else return minValue + (int)(ReciprocalOfTwoTo31 * ((adapterSeedFour = (adapterSeedFour ^ (adapterSeedFour >> 19)) ^ (t ^ (t >> 8))) & 0x7FFFFFFF) * range);			
		}

		internal double NextDouble()
		{
			uint t = adapterSeedOne ^ (adapterSeedOne << 11);
			adapterSeedOne = adapterSeedTwo;
			adapterSeedTwo = adapterSeedThree;
			adapterSeedThree = adapterSeedFour;
			return ReciprocalOfTwoTo31 * ((adapterSeedFour = (adapterSeedFour ^ (adapterSeedFour >> 19)) ^ (t ^ (t >> 8))) & 0x7FFFFFFF);
		}

		internal void NextBytes(byte[] buffer)
		{
			// The state is worked on in locals and written back only at the end.
			uint s0 = adapterSeedOne;
			uint s1 = adapterSeedTwo;
			uint s2 = adapterSeedThree;
			uint s3 = adapterSeedFour;

			int index = 0;
			uint t;
			// Each pass of the loop makes one new word and stores its four bytes low byte first.
			// For a 10-byte buffer, limit is 7: the loop fills bytes 0 to 7, and bytes 8 and 9
			// come from one more word below. An empty buffer draws nothing and leaves the state
			// unchanged.
			for (int limit = buffer.Length - 3; index < limit;
				s0 = s1, s1 = s2, s2 = s3, s3 = s3 ^ (s3 >> 19) ^ (t ^ (t >> 8)),
				buffer[index++] = (byte)s3, buffer[index++] = (byte)(s3 >> 8), buffer[index++] = (byte)(s3 >> 16), buffer[index++] = (byte)(s3 >> 24))
					t = s0 ^ (s0 << 11);

			if (index < buffer.Length)
			{
				t = s0 ^ (s0 << 11);
				s0 = s1;
				s1 = s2;
				s2 = s3;
				s3 = s3 ^ (s3 >> 19) ^ (t ^ (t >> 8));

				buffer[index++] = (byte)s3;
				if (index < buffer.Length)
				{
					buffer[index++] = (byte)(s3 >> 8);
					if (index < buffer.Length)
					{
						buffer[index++] = (byte)(s3 >> 16);
						if (index < buffer.Length) buffer[index] = (byte)(s3 >> 24);
					}
				}
			}

			adapterSeedOne = s0;
			adapterSeedTwo = s1;
			adapterSeedThree = s2;
			adapterSeedFour = s3;
		}

		internal uint NextUInt()
		{
			uint t = adapterSeedOne ^ (adapterSeedOne << 11);
			adapterSeedOne = adapterSeedTwo;
			adapterSeedTwo = adapterSeedThree;
			adapterSeedThree = adapterSeedFour;
			// Returns all 32 bits of the new word.
			return adapterSeedFour = (adapterSeedFour ^ (adapterSeedFour >> 19)) ^ (t ^ (t >> 8));
		}

		internal int NextPositiveInt()
		{
			uint t = adapterSeedOne ^ (adapterSeedOne << 11);
			adapterSeedOne = adapterSeedTwo;
			adapterSeedTwo = adapterSeedThree;
			adapterSeedThree = adapterSeedFour;
			// Unlike NextRaw, this can return 0x7FFFFFFF.
			return (int)((adapterSeedFour = (adapterSeedFour ^ (adapterSeedFour >> 19)) ^ (t ^ (t >> 8))) & 0x7FFFFFFF);
		}

		internal bool NextBit()
		{
			uint t;
			// One word is drawn and cached in adapterSeedFive. Its bits are then handed out from
			// BitThirtyOneMask downward, one per call, and a fresh word is drawn after bit 0 has
			// been used.
			if (bitMask == 1)
			{
				t = adapterSeedOne ^ (adapterSeedOne << 11);
				adapterSeedOne = adapterSeedTwo;
				adapterSeedTwo = adapterSeedThree;
				adapterSeedThree = adapterSeedFour;
				adapterSeedFive = adapterSeedFour = (adapterSeedFour ^ (adapterSeedFour >> 19)) ^ (t ^ (t >> 8));
				bitMask = BitThirtyOneMask;
				// The call that draws a new word tests its top bit; a zero bit returns true.
				return (adapterSeedFive & bitMask) == 0;
			}
			else return (adapterSeedFive & (bitMask >>= 1)) == 0;
		}


		private void Reserved()
		{
		}

		
		private string GetAssemblyAttribute(Assembly assembly, Type attributeType)
		{
			try
			{
				// Each branch returns the first attribute of the asked type. An assembly without
				// it throws on the index, and the catch turns that into an empty string.
				if (attributeType==typeof(AssemblyCompanyAttribute))
				{
					AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return company.Company.ToString();
				}

				if (attributeType==typeof(AssemblyCopyrightAttribute))
				{
					AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return copyright.Copyright.ToString();
				}

				if (attributeType==typeof(AssemblyDescriptionAttribute))
				{
					AssemblyDescriptionAttribute description = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return description.Description.ToString();
				}

				if (attributeType==typeof(AssemblyProductAttribute))
				{
					AssemblyProductAttribute product = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return product.Product.ToString();
				}

				if (attributeType==typeof(AssemblyTitleAttribute))
				{
					AssemblyTitleAttribute title = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return title.Title.ToString();
				}

				if (attributeType==typeof(AssemblyTrademarkAttribute))
				{
					AssemblyTrademarkAttribute trademark = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return trademark.Trademark.ToString();
				}

				if (attributeType==typeof(AssemblyFileVersionAttribute))
				{
					// This branch reads the assembly version, not the file version attribute, and
					// strips two table strings from its text.
					Version version = assembly.GetName().Version;
					return version.ToString().Replace((string)StringTable.TextLookup.GetString(1646), "").Replace((string)StringTable.TextLookup.GetString(1654), "");
				}

				// typeof(AssemblyName) is used only as a selector for the simple name.
				if (attributeType==typeof(AssemblyName)) return assembly.GetName().Name;
			}
			catch{return "";}
			return "";
		}

		private bool MatchesAssemblyAttribute(Type attributeType, string value)
		{
			// Scans every loaded assembly. A failure on one assembly, such as a missing attribute,
			// is swallowed and the scan goes on.
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				try
				{
					if (attributeType == typeof (AssemblyCompanyAttribute))
					{
						AssemblyCompanyAttribute company = (AssemblyCompanyAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
						if (company.Company.ToString() == value) return true;
					}
					if (attributeType == typeof (AssemblyCopyrightAttribute))
					{
						AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
						if (copyright.Copyright.ToString() == value) return true;
					}
					if (attributeType == typeof (AssemblyDescriptionAttribute))
					{
						AssemblyDescriptionAttribute description = (AssemblyDescriptionAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
						if (description.Description.ToString() == value) return true;
					}
					if (attributeType == typeof (AssemblyProductAttribute))
					{
						AssemblyProductAttribute product = (AssemblyProductAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
						if (product.Product.ToString() == value) return true;
					}
					if (attributeType == typeof (AssemblyTitleAttribute))
					{
						AssemblyTitleAttribute title = (AssemblyTitleAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
						if (title.Title.ToString() == value) return true;
					}
					if (attributeType == typeof (AssemblyTrademarkAttribute))
					{
						AssemblyTrademarkAttribute trademark = (AssemblyTrademarkAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
						if (trademark.Trademark.ToString() == value) return true;
					}
					if (attributeType == typeof (AssemblyFileVersionAttribute))
					{
						Version version = assembly.GetName().Version;
						// The same kind of table strings are stripped from both sides before the
						// version texts are compared.
						if (version.ToString().Replace((string) StringTable.TextLookup.GetString(1660), "").Replace((string) StringTable.TextLookup.GetString(1668), "") == value.Replace((string) StringTable.TextLookup.GetString(1674), "").Replace((string) StringTable.TextLookup.GetString(1682), "")) return true;
					}
					if (attributeType == typeof (AssemblyName) && assembly.GetName().Name.ToString() == value) return true;
				}
				catch
				{
				}
			}
			return false;
		}

		internal static bool IsLegacyWindows()
		{
			OperatingSystem os = Environment.OSVersion;
			// Returns true for Win32Windows and for NT 5.1. NT 4, NT 5.x other than 5.1, and every
			// other NT major version return false.
			if (os.Platform == PlatformID.Win32Windows) return true;
			if (os.Platform == PlatformID.Win32NT)
			{
				if (os.Version.Major == 4) return false;
				if (os.Version.Major == 5)
				{
					if (os.Version.Minor != 1) return false;
					else return true;
				}
			}
			return false;
		}

		internal static void ShowMessage(string message)
		{
			// The outer catch makes ShowMessage swallow every failure, including one from the
			// console fallback.
			try
			{
				try
				{
					Type[] types = typeof (HardwareLicenseProvider).Assembly.GetTypes();
					// The first type in this assembly that carries the attribute with this full
					// name gets the message through a static member call, and the method then
					// returns.
					for (int i = 0; i<types.Length; i++)
					foreach (Object attribute in types[i].GetCustomAttributes(false)) if (attribute.GetType().FullName == "ed4DqdY5bEHECIMGa1.eZrW37bPD3rOZThTlG") 
					{
						types[i].InvokeMember((string) StringTable.TextLookup.GetString(1688), System.Reflection.BindingFlags.InvokeMethod, 
							null,
							null, new object[]	{message}); 
						return;
					}
				}
				catch{}
				try
				{
					// A message box is tried only when no such type was found or the reflection
					// call threw.
					System.Windows.Forms.MessageBox.Show(message);
				}catch
				{
					LogFallback((string) StringTable.TextLookup.GetString(1714) + message + (string) StringTable.TextLookup.GetString(1794));
				}
			}catch{}
		}

		internal static void LogFallback(string text){Console.Error.WriteLine(text);}

		private static string GetEntryLocation()
		{
			try
			{
				// HardwareId caches the first location found. A failure returns an empty string
				// without caching, so the next call tries again.
				if (HardwareId == null)
				{
					Assembly entryAssembly = Assembly.GetEntryAssembly();
					// Without a managed entry assembly, as under an unmanaged host, a null module
					// handle makes GetModuleFileName return the process executable's path, limited
					// here to 260 characters.
					if (entryAssembly == null)
					{
						try
						{
							StringBuilder buffer = new StringBuilder(260);
							GetModuleFileName(IntPtr.Zero, buffer, buffer.Capacity);
							HardwareId = Path.GetFullPath(buffer.ToString());
						}
						catch
						{
							return "";
						}
					}
					else
					{
						string codeBase = entryAssembly.EscapedCodeBase;
						Uri uri = new Uri(codeBase);
						// A URI with the table scheme is turned into a local path; any other URI
						// is kept as text.
						if (uri.Scheme == (string) StringTable.TextLookup.GetString(1836)) HardwareId = ToLocalPath(codeBase);
						else HardwareId = uri.ToString();
					}
				}
				return HardwareId;
			}catch{return "";}
		}

		
		internal static string ToLocalPath(string path)
		{
			Uri uri = new Uri(path);
			// Uri separates any '#' part from LocalPath, so Fragment is appended to keep the whole
			// path.
			return uri.LocalPath + uri.Fragment;
		}

		internal static string BuildLicenseKey(
			bool useProcessor, bool useMac, bool useBaseBoard, bool usePnpDevice, bool useComputerSystem, bool useUuid)
		{
			// HashLock serializes key building across threads.
			lock(HashLock)
			{
				string key = String.Empty;
				MD5 md5 = new MD5CryptoServiceProvider();
				// The key has six sections in a fixed order: computer system, processor, MAC, base
				// board, PnP device and UUID. An enabled section adds bytes 3 and 11 of the MD5 of
				// that reading, and every section but the last adds a separator. Changing the
				// order, byte indices or formats changes every key and breaks licence files signed
				// before.
				if (useComputerSystem)
				{
					byte[] systemHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetComputerSystemInfo()));
					key = systemHash[3].ToString((string) StringTable.TextLookup.GetString(1848));
					key += systemHash[11].ToString((string) StringTable.TextLookup.GetString(1856)) + (string) StringTable.TextLookup.GetString(1864);
				}
				else key = (string) StringTable.TextLookup.GetString(1870);
				if (useProcessor)
				{
					byte[] processorHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetProcessorId()));
					key += processorHash[3].ToString((string) StringTable.TextLookup.GetString(1884));
					key += processorHash[11].ToString((string) StringTable.TextLookup.GetString(1892)) + (string) StringTable.TextLookup.GetString(1900);
				}
				else
				{
					// A disabled section hashes the key built so far and takes other byte indices,
					// so the key keeps its shape. With all flags false, the whole key comes from
					// the table constant and is the same on every machine.
					byte[] processorFallback = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
					key += processorFallback[6].ToString((string) StringTable.TextLookup.GetString(1906));
					key += processorFallback[7].ToString((string) StringTable.TextLookup.GetString(1914)) + (string) StringTable.TextLookup.GetString(1922);
				}
				if (useMac)
				{
					byte[] macHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetMacAddress()));
					key += macHash[3].ToString((string) StringTable.TextLookup.GetString(1928));
					key += macHash[11].ToString((string) StringTable.TextLookup.GetString(1936)) + (string) StringTable.TextLookup.GetString(1944);
				}
				else
				{
					byte[] macFallback = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
					key += macFallback[15].ToString((string) StringTable.TextLookup.GetString(1950));
					key += macFallback[7].ToString((string) StringTable.TextLookup.GetString(1958)) + (string) StringTable.TextLookup.GetString(1966);
				}
				if (useBaseBoard)
				{
					byte[] baseBoardHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetBaseBoardInfo()));
					key += baseBoardHash[3].ToString((string) StringTable.TextLookup.GetString(1972));
					key += baseBoardHash[11].ToString((string) StringTable.TextLookup.GetString(1980)) + (string) StringTable.TextLookup.GetString(1988);
				}
				else
				{
					byte[] baseBoardFallback = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
					key += baseBoardFallback[2].ToString((string) StringTable.TextLookup.GetString(1994));
					key += baseBoardFallback[14].ToString((string) StringTable.TextLookup.GetString(2002)) + (string) StringTable.TextLookup.GetString(2010);
				}
				if (usePnpDevice)
				{
					byte[] pnpHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetPnpDeviceId()));
					key += pnpHash[3].ToString((string) StringTable.TextLookup.GetString(2016));
					key += pnpHash[11].ToString((string) StringTable.TextLookup.GetString(2024)) + (string) StringTable.TextLookup.GetString(2032);
				}
				else
				{
					byte[] pnpFallback = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
					key += pnpFallback[1].ToString((string) StringTable.TextLookup.GetString(2038));
					key += pnpFallback[9].ToString((string) StringTable.TextLookup.GetString(2046)) + (string) StringTable.TextLookup.GetString(2054);
				}
				if (useUuid)
				{
					byte[] uuidHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetSystemUuid()));
					key += uuidHash[3].ToString((string) StringTable.TextLookup.GetString(2060));
					key += uuidHash[11].ToString((string) StringTable.TextLookup.GetString(2068));
				}
				else
				{
					byte[] uuidFallback = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
					key += uuidFallback[6].ToString((string) StringTable.TextLookup.GetString(2076));
					key += uuidFallback[8].ToString((string) StringTable.TextLookup.GetString(2084));
				}
				return key;
			}
		}
	}
}
