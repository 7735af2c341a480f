/*
 * Tests for HardwareLicenseProvider, which mostly call its static helpers directly and so depend
 * on the statics it shares across the process. They check that licence validation is refused and
 * that the machine key is stable and follows ProductKey. They also cover the MD5, seeded
 * random-number, path, file, registry and AES helpers. One test changes ProductKey inside its own
 * AppDomain, and parallel runs are turned off, so no test sees another's leftover state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Licensing;
using Microsoft.Win32;
using TA.SOLMEZO.Common;
using Xunit;

// The provider keeps its state in statics shared by every test of the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// LicenseManager.Validate reads this attribute to find the provider, so the class needs no
	/// body.
	/// </summary>
	[LicenseProvider(typeof(HardwareLicenseProvider))]
	internal class LicensedComponent
	{
	}

	public class HardwareLicenseProviderTests
	{
		[Fact]
		public void LicenceCheckRefusesEveryValidationAndTheInitialLoad()
		{
			LicensedComponent component = new LicensedComponent();
			// The provider is expected to refuse, which LicenseManager reports as a
			// LicenseException.
			Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(LicensedComponent), component));
			// A refusal must not leave the nested-call guard set, which would grant the next one.
			Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(LicensedComponent), component));
			// EnsureInitialized must refuse in the same way as a validation.
			Assert.Throws<LicenseException>(() => HardwareLicenseProvider.EnsureInitialized());
		}

		[Fact]
		public void MachineKeyIsStableAndFollowsTheProductKey()
		{
			// A fresh domain starts with the provider's statics as a new process has them: no
			// validation has set the product key yet.
			AppDomain domain = AppDomain.CreateDomain("machine key", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				// DoCallBack runs the static CheckMachineKey inside the new domain. The ProductKey
				// change it makes stays there and is dropped by Unload, so the other tests keep
				// their statics.
				domain.DoCallBack(CheckMachineKey);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		private static void CheckMachineKey()
		{
			string key = HardwareLicenseProvider.BuildLicenseKey();
			// ProviderUrl serves as the machine id here and must change along with the key once
			// ProductKey changes.
			string machineId = HardwareLicenseProvider.ProviderUrl;
			Assert.NotEmpty(machineId);
			// The key must come out the same on a second call.
			Assert.Equal(key, HardwareLicenseProvider.BuildLicenseKey());
			HardwareLicenseProvider.ProductKey = "another product";
			Assert.NotEqual(key, HardwareLicenseProvider.BuildLicenseKey());
			Assert.NotEqual(machineId, HardwareLicenseProvider.ProviderUrl);
		}

		[Fact]
		public void FingerprintIsComputedWithEveryHardwareSourceUnavailable()
		{
			// Six true flags mark every hardware source unavailable. The result must still repeat
			// and must differ from the all-false case.
			string key = HardwareLicenseProvider.BuildLicenseKey(true, true, true, true, true, true);
			Assert.Equal(key, HardwareLicenseProvider.BuildLicenseKey(true, true, true, true, true, true));
			Assert.NotEqual(HardwareLicenseProvider.BuildLicenseKey(false, false, false, false, false, false), key);
			string hash = HardwareLicenseProvider.ComputeLicenseHash(true, true, true, true, true, true);
			Assert.Equal(hash, HardwareLicenseProvider.ComputeLicenseHash(true, true, true, true, true, true));
			Assert.NotEqual(HardwareLicenseProvider.ComputeLicenseHash(false, false, false, false, false, false), hash);
		}

		[Fact]
		public void Md5HexIsEmptyForNoTextAndTheHashOfTheDefaultEncodingOtherwise()
		{
			// Both empty and null text must give an empty string.
			Assert.Equal("", HardwareLicenseProvider.ComputeMd5Hex(""));
			Assert.Equal("", HardwareLicenseProvider.ComputeMd5Hex(null));
			// Dashes are stripped on both sides, so the check holds whether the provider keeps
			// BitConverter's separators or not.
			string expected = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.Default.GetBytes("machine"))).Replace("-", "");
			Assert.Equal(expected, HardwareLicenseProvider.ComputeMd5Hex("machine").Replace("-", ""));
		}

		[Fact]
		public void SeededNumbersRepeatAndKeepTheirBounds()
		{
			HardwareLicenseProvider first = new HardwareLicenseProvider(), second = new HardwareLicenseProvider();
			// Equal seeds must give equal sequences.
			first.Seed(42);
			second.Seed(42);
			for (int i = 0; i < 5; i++) Assert.Equal(first.NextRaw(), second.NextRaw());
			for (int i = 0; i < 100; i++) Assert.InRange(first.NextBelow(10), 0, 9);
			// Assert.Throws needs exactly Exception, not a subclass such as ArgumentException.
			Assert.Throws<Exception>(() => first.NextBelow(-1));
			Assert.Throws<Exception>(() => first.NextRange(5, 4));

			first.Seed(7);
			second.Seed(7);
			byte[] buffer = new byte[10];
			// NextBytes is expected to take successive NextUInt words, low byte first. Ten bytes
			// take three words, and the last word fills only indices 8 and 9.
			first.NextBytes(buffer);
			for (int word = 0; word < 3; word++)
			{
				uint value = second.NextUInt();
				for (int index = word * 4; index < Math.Min(word * 4 + 4, 10); index++, value >>= 8) Assert.Equal((byte)value, buffer[index]);
			}

			first.Seed(9);
			second.Seed(9);
			uint bits = second.NextUInt();
			// NextBit walks one word from bit 31 down and returns true for a 0 bit.
			for (int bit = 31; bit >= 0; bit--) Assert.Equal(((bits >> bit) & 1) == 0, first.NextBit());
		}

		[Fact]
		public void FullIntRangeIsSpreadOverBothSigns()
		{
			HardwareLicenseProvider provider = new HardwareLicenseProvider();
			provider.Seed(1);
			int zeros = 0, positives = 0;
			for (int i = 0; i < 500; i++)
			{
				// Across the full int range, at most 5 zeros and 100 to 400 positives in 500 draws
				// show that both signs are reached.
				int value = provider.NextRange(int.MinValue, int.MaxValue);
				if (value == 0) zeros++;
				if (value > 0) positives++;
			}
			Assert.InRange(zeros, 0, 5);
			Assert.InRange(positives, 100, 400);
		}

		[Fact]
		public void LicenceDirectoryIsTheLibrarysFolderAndLocalPathsKeepTheirHash()
		{
			// With a null argument, the directory is the folder that holds the provider's
			// assembly.
			Assert.Equal(Path.GetDirectoryName(typeof(HardwareLicenseProvider).Assembly.Location), HardwareLicenseProvider.GetLicenseDirectory(null));
			// The '#' in the folder name must stay part of the path and not be cut off as a URI
			// fragment.
			Assert.Equal("/tmp/a#b/c.dll", HardwareLicenseProvider.ToLocalPath("file:///tmp/a#b/c.dll"));
		}

		[Fact]
		public void FilesRoundTripAndNativeCallsFallBack()
		{
			string path = Path.GetTempFileName();
			try
			{
				HardwareLicenseProvider.WriteAllBytes(path, new byte[] { 1, 2, 3, 250 });
				Assert.Equal(new byte[] { 1, 2, 3, 250 }, HardwareLicenseProvider.ReadAllBytes(path));
				// The native read and write are expected to give their fallback values, "" and 0,
				// even on an existing file.
				Assert.Equal("", HardwareLicenseProvider.ReadNativeFileSafe(Path.GetDirectoryName(path), Path.GetFileName(path)));
				Assert.Equal(0u, HardwareLicenseProvider.WriteNativeFileSafe(Path.GetDirectoryName(path), Path.GetFileName(path), "text"));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void CipherTextVerifiesOnlyForItsDataAndKey()
		{
			AesEncryptor encryptor = new AesEncryptor();
			byte[] data = Encoding.ASCII.GetBytes("machine key"), key = new byte[16];
			// Setting the first byte makes this key differ from the 16-byte key used at the last
			// assertion.
			key[0] = 1;
			string text = Convert.ToBase64String((byte[])HardwareLicenseProvider.EncryptBytes(encryptor, data, key));
			Assert.True(HardwareLicenseProvider.VerifyCipherText(encryptor, text, data, key));
			Assert.False(HardwareLicenseProvider.VerifyCipherText(encryptor, text, Encoding.ASCII.GetBytes("other key"), key));
			Assert.False(HardwareLicenseProvider.VerifyCipherText(encryptor, text, data, new byte[16]));
		}

		[Fact]
		public void RegistryValueReadsBackAfterTheKeyIsReopened()
		{
			string name = @"Software\HardwareLicenseProviderTests\" + Guid.NewGuid().ToString("N");
			// A GUID in the name keeps runs apart. The key is closed and reopened read-only, so
			// the read comes from the stored value.
			object key = HardwareLicenseProvider.CreateRegistrySubKey(Registry.CurrentUser, name);
			HardwareLicenseProvider.SetRegistryValue(key, "Stored", "value");
			HardwareLicenseProvider.CloseRegistryKey(key);
			key = HardwareLicenseProvider.OpenRegistrySubKey(Registry.CurrentUser, name, false);
			try
			{
				Assert.Equal("value", HardwareLicenseProvider.GetRegistryValue(key, "Stored"));
				// A value name that does not exist must read as null.
				Assert.Null(HardwareLicenseProvider.GetRegistryValue(key, "Missing"));
			}
			finally
			{
				HardwareLicenseProvider.CloseRegistryKey(key);
				Registry.CurrentUser.DeleteSubKeyTree(name);
			}
		}

		[Fact]
		public void ThisSystemIsNotLegacyWindows()
		{
			// The machine running the tests is expected to count as not legacy Windows.
			Assert.False(HardwareLicenseProvider.CheckEnvironment());
		}

		[Fact]
		public void MessageReachesStandardErrorWithNoDisplay()
		{
			string display = Environment.GetEnvironmentVariable("DISPLAY");
			TextWriter error = Console.Error;
			StringWriter captured = new StringWriter();
			// With DISPLAY cleared, the message is expected on standard error, which is swapped
			// for a StringWriter. Both are restored before the assertion runs.
			Environment.SetEnvironmentVariable("DISPLAY", null);
			Console.SetError(captured);
			try
			{
				HardwareLicenseProvider.ShowMessage("licence refused");
			}
			finally
			{
				Console.SetError(error);
				Environment.SetEnvironmentVariable("DISPLAY", display);
			}
			Assert.Contains("licence refused", captured.ToString());
		}
	}
}
