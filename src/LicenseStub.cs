using System.ComponentModel;

namespace Licensing
{
	/// <summary>
	/// The licence that HardwareLicenseProvider grants: it carries the key it was granted for and
	/// holds nothing to release.
	/// </summary>
	internal class LicenseStub : License
	{
		private readonly string licenseKey;

		public LicenseStub(HardwareLicenseProvider provider, string licenseKey)
		{
			this.licenseKey = licenseKey;
		}

		public override string LicenseKey
		{
			get { return licenseKey; }
		}

		public override void Dispose()
		{
		}
	}
}
