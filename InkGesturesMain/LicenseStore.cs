/*
 * Persists a License for the current user as one registry string value named "License" under
 * Software, RegistryCompanyNameKey and RegistryProductNameKey. It also records install markers as
 * subkeys of Software. Each access catches the listed exceptions and continues with a null key, so
 * failures show only in return values.
 */
using System;
using Microsoft.Win32;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Summary description for LicenseStore.
	/// </summary>
	/// 


	public class LicenseStore
	{
		public LicenseStore()
		{
			LicenseKeyPath = "";
		}

		public LicenseStore(String keyPath)
		{
			LicenseKeyPath = "";
			SetLicenseKeyPath(keyPath);
		}

		public void ShowError(long lerr, String txt)
		{
		}


		/// <summary>
		/// Returns 1 only for a null license; otherwise 0, whatever WriteProfileString did.
		/// </summary>
		public int Save(License license)
		{
			if (license == null)
			{ 
				return 1; // err
			}
			String licStr;
			license.LicenseAsStr(out licStr, 1023); // buffer size is one less...
		   WriteProfileString("License", licStr);
			return 0;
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

		private String GetLicenseKeyPath()
		{
			return LicenseKeyPath;
		}

		/// <summary>
		/// Returns 1 for a null license or when no non-empty value is stored; otherwise ParseStr's
		/// result, where 0 means the license was filled.
		/// </summary>
		public int Load(License license)
		{
			if (license == null)
			{
				return 1; // err
			}
			String savedLicense = (String)GetProfileString("License", "");

			if (savedLicense == null) return 1;
			if (savedLicense == "") return 1;
			int ret = license.ParseStr(savedLicense, savedLicense.Length);
			return ret;
		}


		/// <summary>
		/// CreateSubKey opens Software\flagStr if it exists and creates it if not; a null flagStr
		/// returns 0 without touching the registry.
		/// </summary>
		public int SaveHiddenFlag(String flagStr)
		{
			if (flagStr == null)  return 0;

			int err = 0;

			String resStr = "SOFTWARE\\" + flagStr;

		   RegistryKey key = null;
			try
			{
			key = Registry.CurrentUser.CreateSubKey("Software").CreateSubKey(flagStr);
      
			}
			catch (ArgumentNullException e)
			{
				e.Message.ToString();
			} 
			catch (System.Security.SecurityException e)
			{
				e.Message.ToString();
			}
			catch (ArgumentException e)
			{
				e.Message.ToString();
			}
			catch (ObjectDisposedException e)
			{
				e.Message.ToString();
			}
			catch (UnauthorizedAccessException e)
			{
				e.Message.ToString();
			}
			if (key == null)
			{
				ShowError(err, "SaveHiddenFlag");
			}

			if (key != null)
			{
				key.Close(); // flush
			}

		   if (err == 0)
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// OpenSubKey gives null for a missing key, so absence and an access error both return
		/// false. "SOFTWARE" here and "Software" in SaveHiddenFlag name the same key because
		/// registry names ignore case.
		/// </summary>
		public bool HiddenFlagExists(String flagStr)
		{
			if (flagStr == null)  return false;

			String resStr = "SOFTWARE\\" + flagStr;

			RegistryKey key = null;
			try
			{
				key = Registry.CurrentUser.OpenSubKey(resStr);
			}
			catch (ArgumentNullException e)
			{
				e.Message.ToString();
			} 
			catch (System.Security.SecurityException e)
			{
				e.Message.ToString();
			}
			catch (ArgumentException e)
			{
				e.Message.ToString();
			}
			catch (ObjectDisposedException e)
			{
				e.Message.ToString();
			}
			catch (UnauthorizedAccessException e)
			{
				e.Message.ToString();
			}

			if (key == null)
			{
				ShowError(0, "Hidden Flag Exists");
				return false; // error
			}
			else
			{
				key.Close();
				return true;
			}
		}

		/// <summary>
		/// Creates any missing level of the product key, then writes str as a string value; returns
		/// true even when the key could not be opened.
		/// </summary>
		public bool WriteProfileString(String name, String str)
		{
			RegistryKey key = null;
			try
			{
				key = Registry.CurrentUser.CreateSubKey("Software").CreateSubKey(RegistryCompanyNameKey).CreateSubKey(RegistryProductNameKey);
			}
			catch (ArgumentNullException e)
			{
				e.Message.ToString();
			} 
			catch (System.Security.SecurityException e)
			{
				e.Message.ToString();
			}
			catch (ArgumentException e)
			{
				e.Message.ToString();
			}
			catch (ObjectDisposedException e)
			{
				e.Message.ToString();
			}
			catch (UnauthorizedAccessException e)
			{
				e.Message.ToString();
			}
			
			if (key != null)
			{
				key.SetValue(name, str);
				key.Flush();
				key.Close();
			}
			return true;
		}

		/// <summary>
		/// Also creates the product key if missing. Returns defVal when the value is absent and
		/// null when it cannot be read; Load treats null and "" alike.
		/// </summary>
		private Object GetProfileString(String name, Object defVal)
		{

			RegistryKey key = null;
			try
			{
				key = Registry.CurrentUser.CreateSubKey("Software").CreateSubKey(RegistryCompanyNameKey).CreateSubKey(RegistryProductNameKey);
      
			}
			catch (ArgumentNullException e)
			{
				e.Message.ToString();
			} 
			catch (System.Security.SecurityException e)
			{
				e.Message.ToString();
			}
			catch (ArgumentException e)
			{
				e.Message.ToString();
			}
			catch (ObjectDisposedException e)
			{
				e.Message.ToString();
			}
			catch (UnauthorizedAccessException e)
			{
				e.Message.ToString();
			}

			if (key == null)
			{
				return null;
			}
			try
			{
				Object obj = key.GetValue(name, defVal);
				key.Close();
				return obj;
			}
			catch (ArgumentException e)
			{
				e.Message.ToString();
			} 
			catch (System.Security.SecurityException e)
			{
				e.Message.ToString();
			}
			catch (ObjectDisposedException e)
			{
				e.Message.ToString();
			}
			if (key != null)
			{
				key.Close();
			}
			return null;
		}

		
		private String LicenseKeyPath;

		private String RegistryCompanyNameKey = "DradaZo";
      private String RegistryProductNameKey = "InkGestures";

	}
}
