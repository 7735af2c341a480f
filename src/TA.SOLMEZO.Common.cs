using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Licensing;

namespace TA.SOLMEZO.Common
{
	/// <summary>
	/// AES (Rijndael, CBC) with the given key and a fixed all-zero IV.
	/// </summary>
	internal class AesEncryptor
	{
		internal byte[] Encrypt(byte[] data, byte[] key)
		{
			Rijndael rijndael = Rijndael.Create();
			HardwareLicenseProvider.SetCipherMode(rijndael, CipherMode.CBC);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, (ICryptoTransform)HardwareLicenseProvider.CreateEncryptor(rijndael, key, new byte[16]), CryptoStreamMode.Write);
			HardwareLicenseProvider.WriteStreamBytes(cryptoStream, data, 0, data.Length);
			HardwareLicenseProvider.FlushCryptoStream(cryptoStream);
			// Closing the crypto stream closes the memory stream too; ToArray still works then.
			HardwareLicenseProvider.CloseStream(cryptoStream);
			return (byte[])HardwareLicenseProvider.GetMemoryStreamBytes(memoryStream);
		}

		/// <summary>
		/// True when text is the Base64 of data encrypted with key.
		/// </summary>
		internal bool Verify(string text, byte[] data, byte[] key)
		{
			return text == (string)HardwareLicenseProvider.ToBase64Text(Encrypt(data, key));
		}
	}

	/// <summary>
	/// The start of the adapter record that GetAdaptersInfo writes, up to the address length and
	/// the address bytes. The fields before them are there for the layout only.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct AdapterInfo
	{
		public System.IntPtr Next;
		public uint ComboIndex;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string AdapterName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
		public string Description;
		public uint AddressLength;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] Address;
	}
}
