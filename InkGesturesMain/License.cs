/*
 * Abstract contract for a license that LicensedApp drives and LicenseStore persists. Callers treat
 * an int result of 0 as success, as LicenseStore.Load and LicensedApp.Register do.
 */
using System;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Summary description for License.
	/// </summary>
	public abstract class License
	{
		public License()
		{
		}
		public abstract void CreateTrialLicense();

		public abstract int Load();
		public abstract bool IsLicensed();
		public abstract bool HasExpired();
		public abstract bool IsFirstTimeRun();
		public abstract bool ShouldDisplayNagScreen(int type);
		public abstract bool IsTrial();
		public abstract bool IsRegistered();
		public abstract int IsKeyValid(String str);

		public abstract int IsEmailAddressValid(String str);

		public abstract int Register(String key, String emailAddr);
		public abstract void SetKey(String key);
		public abstract String GetKey();
		public abstract int CanRegister(String key, String emailAddr);

		public abstract long GetNumberOfDaysRemaining();
		public abstract void BeginAccumulatingRunTime();
		public abstract void EndAccumulatingRunTime();

		// UUIDs are a way to put a unique identifier for this machine in every policy file
		public abstract void SetUuid(String uuid);
		/// <summary>
		/// LicensedApp.Startup rejects a saved license when this returns false for the machine's
		/// uuid.
		/// </summary>
		public abstract bool IsUuid(String uuid);

		public abstract long GetNumberOfDaysInstalled();

		/// <summary>
		/// Save stores the string from LicenseAsStr and Load passes it back to ParseStr, so the two
		/// must round-trip.
		/// </summary>
		public abstract int LicenseAsStr(out String str, int len);
		public abstract int ParseStr(String str, int len);

		public abstract void SetProductCode(UInt32 productCode);
		public abstract bool IsCorrectProductCode();


	}
}
