using System;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// The trial license: 30 days from the first run (or 30 days of run time, whichever comes first),
	/// or a registration made with an e-mail address and a key BryKey accepts. Kept by LicenseStore
	/// as the string LicenseAsStr writes and ParseStr reads.
	/// </summary>
	public class SharewareLicense : License
	{
		public const int TRIAL_DAYS = 30;
		private const long SECONDS_PER_DAY = 24 * 60 * 60;
		private const char SEPARATOR = '|';
		private const int NUM_FIELDS = 7;

		private UInt32 productCode = 0;			// the code this program expects
		private UInt32 storedProductCode = 0;	// the code read back by ParseStr
		private String uuid = "";
		private long installTime = 0;			// time_t of the first run
		private long runTime = 0;				// seconds the program has run
		private bool expired = false;			// once expired, stays expired
		private String key = null;
		private String emailAddr = null;
		private bool firstTimeRun = false;
		private DateTime runStart = DateTime.MinValue;

		public SharewareLicense()
		{
		}

		public override void CreateTrialLicense()
		{
			installTime = ConvertTime.To_time_t(DateTime.Now);
			runTime = 0;
			expired = false;
			key = null;
			emailAddr = null;
			firstTimeRun = true;
		}

		public override int Load()
		{
			// loading is LicenseStore's job (LicenseStore.Load calls ParseStr)
			return 1;
		}

		public override bool IsLicensed()
		{
			return IsRegistered() || IsTrial();
		}

		public override bool HasExpired()
		{
			if(IsRegistered())
				return false;
			if(GetNumberOfDaysUsed() >= TRIAL_DAYS)
				expired = true;
			return expired;
		}

		public override bool IsFirstTimeRun()
		{
			return firstTimeRun;
		}

		public override bool ShouldDisplayNagScreen(int type)
		{
			return !IsRegistered();
		}

		public override bool IsTrial()
		{
			return !IsRegistered() && !HasExpired();
		}

		public override bool IsRegistered()
		{
			if(key == null || emailAddr == null || CanRegisterCommon(key, emailAddr, null) != 0)
				return false;
			return authenticate(key, emailAddr);
		}

		public override int IsKeyValid(String str)
		{
			return IsKeyValidCommon(str);
		}

		public override int IsEmailAddressValid(String str)
		{
			return IsEmailAddressValidCommon(str);
		}

		public override int Register(String key, String emailAddr)
		{
			if(CanRegisterCommon(key, emailAddr, null) != 0 || !authenticate(key, emailAddr))
				return LicensedApp.INVALID_REGISTRATION_KEY;
			this.emailAddr = emailAddr;
			return 0;
		}

		public override void SetKey(String key)
		{
			this.key = key;
		}

		public override String GetKey()
		{
			return key;
		}

		public override int CanRegister(String key, String emailAddr)
		{
			return CanRegisterCommon(key, emailAddr, null);
		}

		public override long GetNumberOfDaysRemaining()
		{
			if(HasExpired())
				return 0;
			return TRIAL_DAYS - GetNumberOfDaysUsed();
		}

		public override void BeginAccumulatingRunTime()
		{
			runStart = DateTime.UtcNow;
		}

		public override void EndAccumulatingRunTime()
		{
			if(runStart == DateTime.MinValue)
				return;
			long seconds = (long)(DateTime.UtcNow - runStart).TotalSeconds;
			if(seconds > 0)
				runTime += seconds;
			runStart = DateTime.MinValue;
		}

		public override void SetUuid(String uuid)
		{
			this.uuid = uuid;
		}

		public override bool IsUuid(String uuid)
		{
			return uuid != null && String.Compare(this.uuid, uuid, true) == 0;
		}

		public override long GetNumberOfDaysInstalled()
		{
			return (ConvertTime.To_time_t(DateTime.Now) - installTime) / SECONDS_PER_DAY;
		}

		// Days of the trial used up: calendar days since the first run, or days of run time when
		// the clock says fewer.
		private long GetNumberOfDaysUsed()
		{
			return Math.Max(GetNumberOfDaysInstalled(), runTime / SECONDS_PER_DAY);
		}

		public override int LicenseAsStr(out String str, int len)
		{
			str = String.Join(SEPARATOR.ToString(), new String[] {
				productCode.ToString(), uuid, installTime.ToString(), runTime.ToString(),
				expired ? "1" : "0", key == null ? "" : key, emailAddr == null ? "" : emailAddr });
			return str.Length <= len ? 0 : 1;
		}

		public override int ParseStr(String str, int len)
		{
			if(str == null)
				return 1;
			// the e-mail address is the last field, so a separator inside it stays part of it
			String[] fields = str.Substring(0, Math.Min(len, str.Length)).Split(new char[] { SEPARATOR }, NUM_FIELDS);
			if(fields.Length != NUM_FIELDS)
				return 1;
			try
			{
				storedProductCode = UInt32.Parse(fields[0]);
				uuid = fields[1];
				installTime = Int64.Parse(fields[2]);
				runTime = Int64.Parse(fields[3]);
				expired = fields[4] != "0";
			}
			catch(FormatException)
			{
				return 1;
			}
			catch(OverflowException)
			{
				return 1;
			}
			key = fields[5].Length > 0 ? fields[5] : null;
			emailAddr = fields[6].Length > 0 ? fields[6] : null;
			firstTimeRun = false;
			return 0;
		}

		public override void SetProductCode(UInt32 productCode)
		{
			this.productCode = productCode;
		}

		public override bool IsCorrectProductCode()
		{
			return storedProductCode == productCode;
		}

		// BryKey makes the key's first 4 characters those of the product's id (lower case); the
		// Options dialog upper-cases what is typed, so they are compared in lower case.
		private static bool authenticate(String key, String emailAddr)
		{
			String cid = key.Substring(0, LicensedApp.PRODUCT_CODE_KEY_PREFIX_LEN).ToLower();
			return new BryKey().LocalAuthenticate(cid + key.Substring(cid.Length).ToUpper(), cid, emailAddr);
		}

		/// <summary>
		/// 0 for a key of the form BryKey makes (25 characters from BryKey.safe_char, any case),
		/// else the LicensedApp error message index: 1 no key, 4 wrong format.
		/// </summary>
		public static int IsKeyValidCommon(String str)
		{
			if(str == null || str.Length == 0)
				return 1;
			if(str.Length != 25)
				return 4;
			foreach(char c in str.ToUpper())
			{
				if(Array.IndexOf(BryKey.safe_char, c) < 0)
					return 4;
			}
			return 0;
		}

		/// <summary>
		/// 0 for an address of the form name@domain.tld, else the LicensedApp error message index:
		/// 3 no address, 2 wrong address.
		/// </summary>
		public static int IsEmailAddressValidCommon(String str)
		{
			if(str == null || str.Trim().Length == 0)
				return 3;
			int at = str.IndexOf('@');
			if(at < 1 || at != str.LastIndexOf('@') || str.IndexOf(' ') >= 0)
				return 2;
			int dot = str.LastIndexOf('.');
			if(dot < at + 2 || dot == str.Length - 1)
				return 2;
			return 0;
		}

		/// <summary>
		/// 0 when key and e-mail address have the right form and the key starts with the product
		/// prefix (when one is given), else the LicensedApp error message index.
		/// </summary>
		public static int CanRegisterCommon(String key, String emailAddr, String productCodeKeyPrefix)
		{
			int ret = IsKeyValidCommon(key);
			if(ret != 0)
				return ret;
			ret = IsEmailAddressValidCommon(emailAddr);
			if(ret != 0)
				return ret;
			if(productCodeKeyPrefix != null &&
				String.Compare(key, 0, productCodeKeyPrefix, 0, LicensedApp.PRODUCT_CODE_KEY_PREFIX_LEN, true) != 0)
				return 2;
			return 0;
		}
	}
}
