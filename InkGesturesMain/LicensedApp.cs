/*
 * Drives a SharewareLicense and its LicenseStore. Startup uses a hidden registry flag to tell
 * whether this is the first run. On a first run, CreateLicense saves a trial license bound to a
 * machine uuid and then writes the flag; otherwise the saved license is loaded and must match
 * ProductCode and that uuid. Startup then begins run-time accounting, and Shutdown, also reached
 * from the finalizer, ends it and saves. The uuid and the flag come from fixed tables indexed by a
 * hash of processor fields, so they stay the same between runs on one machine.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;


namespace DradaZo.InkGestures
{
   ///////////////////////////////////////////////////////////////////////////
   ///////////////////////////////////////////////////////////////////////////
	public class LicensedApp
	{
		public LicensedApp()
		{
			LicenseCreated = false;
			LicenseKeyPath = "";
			
		}

		public LicensedApp(String licenseKeyPath)
		{
			LicenseCreated = false;
			LicenseKeyPath = licenseKeyPath;

		}

		/// <summary>
		/// Shutdown nulls both objects, so if it was already called this does nothing.
		/// </summary>
		~LicensedApp()
		{
		   Shutdown();
		}


		public bool LicenseExists
		{
			  get
			  {
				 return (m_License == null) ? false : true;
			  }
		}


		// Accesssors 
		public bool SetLicenseKeyPath(String keyPath)
		{
			if (keyPath == null)
			{
				return false;
			}
			LicenseKeyPath = keyPath;
			return true;
		}

		public String GetLicenseKeyPath()
		{
			return LicenseKeyPath;
		}


		// Pass in true for createdLicense if your program is just starting
		// fresh and no license object was created because we expect the trial
		// license to be created in this case.
		public struct SYSTEM_INFO 
		{
			public ushort wProcessorArchitecture;
			public ushort wReserved;
			public uint dwPageSize;
			public uint lpMinimumApplicationAddress;
			public uint lpMaximumApplicationAddress;
			public uint dwActiveProcessorMask;
			public uint dwNumberOfProcessors;
			public uint dwProcessorType;
			public uint dwAllocationGranularity;
			public ushort wProcessorLevel;
			public ushort wProcessorRevision;
		};
		/// <summary>
		/// Only wProcessorArchitecture, wProcessorLevel and wProcessorRevision are read, so the
		/// field order must follow the native struct for them to land correctly.
		/// </summary>
		[DllImport("kernel32")]
		private static extern void GetSystemInfo(ref SYSTEM_INFO pSI);


		/// <summary>
		/// createdLicense becomes true only when CreateLicense succeeds and false when a saved
		/// license is loaded; it is left as passed if CreateLicense fails. Any load, product-code
		/// or uuid failure drops both objects, so later calls see no license.
		/// </summary>
		public int Startup(ref bool createdLicense)
		{
			LicenseCreated = false;
	
			if (m_License != null)
			{
				m_License = null;
			}
			if (m_LicenseStore != null)
			{
				m_LicenseStore = null;
			}
			m_License = new SharewareLicense();
			m_License.SetProductCode(ProductCode);

			if (m_License == null)
			{
				return NO_LICENSE_OBJECT;
			}

			m_LicenseStore = new LicenseStore(LicenseKeyPath);

			if (m_LicenseStore == null)
			{
				m_License = null;
				return NO_LICENSE_STORE_OBJECT;	
			}

			String uuid;
			// Checked only on the load path; CreateLicense computes its own uuid.
			GenerateUuid(out uuid, 128);


			if (HasAppBeenRunBefore() == false)
			{
				if (CreateLicense() == 0)
				{
					createdLicense = true;
				}
				else
				{ // don't set createdLicense to anything
				}
			}
			else
			{
				// if we are here, the App has been run before
				// and we are not dealing with some kind of DLL Hell
				createdLicense = false;
				int err = m_LicenseStore.Load(m_License);
				if (err != 0)
				{
					m_License = null;
					m_LicenseStore = null;
					return LICENSE_STORE_INVALID;
				}
				if (m_License.IsCorrectProductCode() == false)
				{
					m_License = null;
					m_LicenseStore = null;
					return LICENSE_STORE_INVALID;
				}
				if (m_License.IsUuid(uuid) == false)
				{
					m_License = null;
					m_LicenseStore = null;
					return LICENSE_STORE_INVALID;
				}
			}
			m_License.BeginAccumulatingRunTime();
			return LAPI_SUCCESS;
		}

		/// <summary>
		/// Saves only when both objects exist; afterwards both are null, so a repeat call does
		/// nothing.
		/// </summary>
		public void Shutdown()
		{
			if ((m_License != null) && (m_LicenseStore != null))
			{
				m_License.EndAccumulatingRunTime();
				m_LicenseStore.Save(m_License);
			}
			if (m_License != null)
			{
				m_License = null;
			}
			if (m_LicenseStore != null)
			{
				m_LicenseStore = null;
			}
		}


		public bool IsRegistered()
		{
			if (m_License == null) return false;
			return m_License.IsRegistered();
		}

		public String GetKey()
		{
			if (m_License == null) return null;
			return m_License.GetKey();
		}

		public bool IsTrial()
		{
			if (m_License == null) return false;
			return m_License.IsTrial();
		}

		public long GetNumberOfDaysRemaining()
		{
			if (m_License == null) return 0;
			return m_License.GetNumberOfDaysRemaining();
		}

		/// <summary>
		/// The checks run in order, so a registered license wins over HasExpired, and an expired
		/// trial reports TRIAL_EXPIRED before IsTrial is asked.
		/// </summary>
		public int Validate()
		{
			if (m_License == null) return NO_LICENSE_OBJECT;
			if (m_License.IsRegistered()) return REGISTERED_LICENSE;
			if (m_License.HasExpired()) return TRIAL_EXPIRED;
			if (m_License.IsTrial()) return IN_TRIAL_LICENSE_PERIOD;
			return INVALID_LICENSE;

		}

		public int Save()
		{
			if ((m_LicenseStore == null) || (m_License == null)) 
				return 1;
			return m_LicenseStore.Save(m_License);
		}


		/// <summary>
		/// Creates the objects if Startup has not. On success it stores the key and returns Save's
		/// result, where 0 means saved.
		/// </summary>
		public int Register(String key, String emailAddr)
		{
			if (m_License == null)
			{
				m_License = new SharewareLicense();
				if (m_License == null)
				{
					return NO_LICENSE_OBJECT;
				}
			}
			if (m_LicenseStore == null)
			{
				m_LicenseStore = new LicenseStore(LicenseKeyPath);
				if (m_LicenseStore == null)
				{
					m_License = null;
					return NO_LICENSE_STORE_OBJECT;	
				}
			}
			if (m_License.Register(key, emailAddr) == 0)
			{
				m_License.SetKey(key);
			   int ret = m_LicenseStore.Save(m_License);
				return ret;
			}
			else
			{
				return INVALID_REGISTRATION_KEY;
			}	
		}

		public bool HasAppBeenRunBefore()
		{
			if (m_LicenseStore == null)  return false;
			String uuid;
			GenerateHiddenInstallFlag(out uuid, 128);
			return m_LicenseStore.HiddenFlagExists(uuid);
		}

		/// <summary>
		/// Every entry of HiddenInstallFlags holds the same string, so each machine checks the same
		/// subkey whatever its hash.
		/// </summary>
		public void SelectHiddenFlag(out String uuid, int len, int machineIDHash)
		{
			int index = Math.Abs(machineIDHash) % NUM_HIDDEN_INSTALL_FLAGS;
			uuid = HiddenInstallFlags[index];
		}


		public bool GenerateHiddenInstallFlag(out String installFlag, int len)
		{
			int hash = GenerateMachineIDHash();
			SelectHiddenFlag(out installFlag, len, hash);
			return true;
		}

		
		public bool IsUuidValidForThisMachine(String uuid)
		{
			if (uuid == null)
			{
				return false;
			}
			String thisUuid;
			GenerateUuid(out thisUuid, 128);

			// The comparison ignores case, so a lowercase uuid still matches.
			return (String.Compare(thisUuid, uuid, true) == 0);
		}

		/// <summary>
		/// A sum of three ushorts, so never negative; machines with equal processor fields share a
		/// hash. Example: 9, 6 and 100 give 115, which selects Uuids[5].
		/// </summary>
		public int GenerateMachineIDHash()
		{
			SYSTEM_INFO sysInfo = new SYSTEM_INFO();
			GetSystemInfo(ref sysInfo);

			int hash = (sysInfo.wProcessorArchitecture + 
				sysInfo.wProcessorLevel +
				sysInfo.wProcessorRevision);

			return hash;
		}

		public void SelectUuidForHash(out String uuid, int len, int machineHash)
		{
			int index = Math.Abs(machineHash) % Uuids.Length;
			uuid = Uuids[index];
		}


		public void GenerateUuid(out String uuid, int len)
		{ 
			int hash = GenerateMachineIDHash();
			SelectUuidForHash(out uuid, len, hash);
		}


		/// <summary>
		/// Codes outside 0..4 fall back to the message at index 0.
		/// </summary>
		public String GetErrorMsg(int errCode)
		{
			if ((errCode >= 0) && (errCode < LicenseErrorMsgs.Length))
			{
				return LicenseErrorMsgs[errCode];
			}
			return LicenseErrorMsgs[0];
		}

		public int IsEmailAddressValid(String str)
		{
			return  SharewareLicense.IsEmailAddressValidCommon(str);
		}

		public int IsKeyValid(String str)
		{
			int ret = SharewareLicense.IsKeyValidCommon(str);
			return ret;
		}

		public int CanRegister(String key, String emailAddr)
		{
			return SharewareLicense.CanRegisterCommon(key, emailAddr, ProductCodeKeyPrefix);
		}

		/// <summary>
		/// The trial license gets its uuid and ProductCode before it is saved, and the hidden flag
		/// is written last. HasAppBeenRunBefore therefore turns true only after a save was
		/// attempted. Returns 0 once here, whatever Save and SaveHiddenFlag returned.
		/// </summary>
		public int CreateLicense()
		{
			if (m_License == null)
			{
				m_License = new SharewareLicense();
				if (m_License == null)
				{
					return NO_LICENSE_OBJECT;
				}
			}
			if (m_LicenseStore == null)
			{
				m_LicenseStore = new LicenseStore(LicenseKeyPath);
				if (m_LicenseStore == null)
				{
					m_License = null;
					return NO_LICENSE_STORE_OBJECT;	
				}
			}
			m_License.CreateTrialLicense();
			String uuid;
			GenerateUuid(out uuid, 128);
			m_License.SetUuid(uuid);
			m_License.SetProductCode(ProductCode);
			m_LicenseStore.Save(m_License);

			String hiddenFlag;
			GenerateHiddenInstallFlag(out hiddenFlag, 128);
			m_LicenseStore.SaveHiddenFlag(hiddenFlag);

			LicenseCreated = true;
			return 0;

		}

		/// <summary>
		/// Applies at once to a loaded license and later to any license Startup creates.
		/// </summary>
		public void SetProductCode(UInt32 productCode)
		{
			ProductCode = productCode;
			if (m_License != null)
			{
				m_License.SetProductCode(productCode);
			}
		}

		public void SetProductCodeKeyPrefix(String productCodeKeyPrefix)
		{
			if (productCodeKeyPrefix == null)
			{
				return;
			}
			ProductCodeKeyPrefix = productCodeKeyPrefix;
		}


		/// <summary>
		/// Days remaining are cast to int; the property gives "" when no license is loaded.
		/// </summary>
		public String DaysRemaining
		{
			get
			{
				if (m_License != null)
				{
                    int days = (int)m_License.GetNumberOfDaysRemaining();
                    return days.ToString();
				}


				return "";
			}
		}
		public String ExpireDate
		{
			get
			{
				if (m_License != null)
				{
					DateTime now = DateTime.Now;
					int nDays = (int)m_License.GetNumberOfDaysRemaining();
				   if (nDays < 1) return "";
					DateTime days = ConvertTime.ToDateTime((nDays-1)*24*60*60);
					TimeSpan ts = new TimeSpan(days.Day, days.Hour, days.Second, days.Millisecond);
					now = now.Add(ts);
					return now.ToLongDateString();
 				}
				return "";
			}
		}
		public String InstallDate
		{
			get
			{
				if (m_License != null)
				{
				}
				return "";
			}
		}



		private String[] HiddenInstallFlags = 
		{ "Tpc2CertMgr\\Version",
		"Tpc2CertMgr\\Version",
		"Tpc2CertMgr\\Version",
		"Tpc2CertMgr\\Version",
		"Tpc2CertMgr\\Version",
		"Tpc2CertMgr\\Version",
		"Tpc2CertMgr\\Version",
		"Tpc2CertMgr\\Version",
		"Tpc2CertMgr\\Version",
		"Tpc2CertMgr\\Version" };



		private String[] Uuids = 
		{ "7BA6798E-EAC0-461C-9392-B10F684C76C3", // Zero hash result 
		"4D8228A8-0699-42B0-9F69-6C7DA1990F05",
		"B30D1EF3-B572-41C1-B8E8-B6E14F7E4636",
		"FB6AAFD1-557C-4A55-A1AA-3BAEFFC1F88B",
		"1252989B-80A5-4F5C-A601-06BB3D62414C",
		"5FB6AB0D-A419-42DA-9364-8A0D633979CD",
		"4C6AEB04-C49A-4201-968A-C8144E843C11",
		"44E2B07F-5063-469A-8615-348C91282E72",
		"B1DF32C7-1A59-45AF-833E-4F1986551DCA",
		"7617ADD7-AE82-4020-8625-7618EEA66F1F"};


		/// <summary>
		/// Startup returns LAPI_SUCCESS or 10..12, Validate returns 1..3, 5 or 10, and Register
		/// returns 4, 10, 11 or Save's result.
		/// </summary>
		public const int LAPI_SUCCESS = 0;
		public const int IN_TRIAL_LICENSE_PERIOD = 1;
		public const int TRIAL_EXPIRED = 2;
		public const int REGISTERED_LICENSE = 3;
		public const int INVALID_REGISTRATION_KEY = 4;
		public const int INVALID_LICENSE = 5;
		public const int NO_LICENSE_OBJECT = 10;
		public const int NO_LICENSE_STORE_OBJECT = 11;
		public const int LICENSE_STORE_INVALID = 12;

		public const int PRODUCT_CODE_KEY_PREFIX_LEN = 4;


		private String[] LicenseErrorMsgs = 
		{ "Not implemented",
		"A license key is required",
		"Incorrect key or email address",
		"An email address is required",
		"Invalid key. The key is of an incorrect format."
		};

		/////////////////////////////////////////////////////////////////
		//   Private Members and Members and Methods
		/////////////////////////////////////////////////////////////////
		private License m_License;
		private LicenseStore m_LicenseStore;
		private String LicenseKeyPath;
		private bool LicenseCreated;
		/// <summary>
		/// Zero until SetProductCode is called; Startup puts it on the new license before loading
		/// the saved one.
		/// </summary>
		private UInt32 ProductCode;
		/// <summary>
		/// Must not exceed the length of HiddenInstallFlags, or SelectHiddenFlag can index past the
		/// array.
		/// </summary>
		public const int NUM_HIDDEN_INSTALL_FLAGS = 10; // >= Uuids.Length
		/// <summary>
		/// Null until SetProductCodeKeyPrefix gets a non-null value; passed to CanRegisterCommon.
		/// </summary>
		private String ProductCodeKeyPrefix; // 4 lowercase chars


	}
}
