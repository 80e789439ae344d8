using System;
using System.Reflection;

namespace DradaZo.SystemState
{
	// Structure returned by a call to ReadCache in Microsoft's Fusion wrapper.
	// We need to copy this here because we can't access the structure that
	// Microsoft ships. We get the assemblies out of the GAC
	// by calling ReadCache in mscorcfg.dll by reflection
	internal class AssemInfo
	{
		/// <summary>
		/// Copies each private field of the object ReadCache returns into the public field of the
		/// same name here. Every name listed must exist on both types, since GetField finds only
		/// exact name matches.
		/// </summary>
		public AssemInfo(object o)
		{
			// Use reflection to set the fields
			SetString(o, "Name");
			SetString(o, "Version");
			SetString(o, "Locale");
			SetString(o, "PublicKey");
			SetString(o, "PublicKeyToken");
			SetString(o, "Modified");
			SetString(o, "Codebase");
			SetString(o, "ProcType");
			SetString(o, "OSType");
			SetString(o, "OSVersion");
			SetString(o, "sCustom");
			SetString(o, "sFusionName");

			// nCacheType is read on its own because it is the only field that is not a string, and
			// the cast requires the source field to hold a uint.
			System.Reflection.FieldInfo fi = o.GetType().GetField("nCacheType", BindingFlags.Instance |
				BindingFlags.NonPublic);
			nCacheType = (uint)fi.GetValue(o);
		}

		private void SetString(object o, string name)
		{
			System.Reflection.FieldInfo fi = o.GetType().GetField(name, BindingFlags.Instance |
				BindingFlags.NonPublic);
			FieldInfo myFieldInfo = this.GetType().GetField(name);
			myFieldInfo.SetValue(this, fi.GetValue(o));
		}

		public override string ToString()
		{
			// The GAC section of the report shows each entry by its full Fusion name.
			return sFusionName;
		}

		public string Name = null;
		public string Version = null;
		public string Locale = null;
		public string PublicKey = null;
		public string PublicKeyToken = null;
		public string Modified = null;
		public string Codebase = null;
		public string ProcType = null;
		public string OSType = null;
		public string OSVersion = null;
		public UInt32 nCacheType = 0;
		public string sCustom = null;
		public string sFusionName = null;
	}
}
