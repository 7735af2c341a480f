using System;
using System.ComponentModel;
using Licensing;

namespace Example
{
	// A component licensed the way the DAL's components are: its constructor asks the provider.
	[LicenseProvider(typeof(HardwareLicenseProvider))]
	internal class LicensedComponent
	{
		public LicensedComponent()
		{
			LicenseManager.Validate(typeof(LicensedComponent), this);
		}
	}

	internal static class Program
	{
		private static void Main()
		{
			Console.WriteLine("Machine key: " + HardwareLicenseProvider.BuildLicenseKey());
			try
			{
				new LicensedComponent();
			}
			catch (LicenseException exception)
			{
				Console.WriteLine("Refused: " + exception.Message);
			}
		}
	}
}
