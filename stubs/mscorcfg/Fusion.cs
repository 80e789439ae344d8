// Stand-in for the .NET Framework's mscorcfg.dll GAC reader (Microsoft.CLRAdmin.Fusion.ReadCache), listing Mono's GAC.
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace Microsoft.CLRAdmin
{
	internal class AssemInfo
	{
		private string Name, Version, Locale, PublicKey, PublicKeyToken, Modified, Codebase;
		private string ProcType, OSType, OSVersion, sCustom, sFusionName;
		private uint nCacheType;

		internal AssemInfo(string file, AssemblyName an, uint cacheType)
		{
			Name = an.Name;
			Version = an.Version.ToString();
			Locale = an.CultureInfo.Name.Length > 0 ? an.CultureInfo.Name : "neutral";
			PublicKey = Hex(an.GetPublicKey());
			PublicKeyToken = Hex(an.GetPublicKeyToken());
			Modified = File.GetLastWriteTime(file).ToString();
			Codebase = new Uri(file).AbsoluteUri;
			ProcType = an.ProcessorArchitecture.ToString();
			sFusionName = an.FullName;
			nCacheType = cacheType;
		}

		private static string Hex(byte[] bytes)
		{
			return bytes == null ? "" : BitConverter.ToString(bytes).Replace("-", "").ToLower();
		}
	}

	internal class Fusion
	{
		// Cache bit of the flags argument (1 = native images, 2 = GAC, 4 = download cache; Mono has only the GAC).
		internal const uint ASM_CACHE_GAC = 0x2;

		// Adds an AssemInfo for each assembly in the caches named by flags.
		// Mono's GAC: <mono>/gac/<name>/<version>_<culture>_<token>/<name>.dll, beside the runtime directory.
		private static void ReadCache(ArrayList alAssems, uint nFlag)
		{
			if ((nFlag & ASM_CACHE_GAC) == 0)
				return;
			string gac = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(typeof(object).Assembly.Location)), "gac");
			string[] names = Directory.GetDirectories(gac);
			Array.Sort(names, StringComparer.OrdinalIgnoreCase);
			foreach (string name in names)
			{
				foreach (string version in Directory.GetDirectories(name))
				{
					foreach (string file in Directory.GetFiles(version, "*.dll"))
					{
						AssemblyName an;
						try {
							an = AssemblyName.GetAssemblyName(file);
						}
						catch (BadImageFormatException) {
							continue;
						}
						alAssems.Add(new AssemInfo(file, an, ASM_CACHE_GAC));
					}
				}
			}
		}
	}
}
