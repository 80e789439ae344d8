using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Extensibility;
using Microsoft.Office.Interop.Word;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// The add-in object Word creates and calls when it loads and unloads the add-in.
	/// </summary>
	public class Connect : Object, IDTExtensibility2
	{
		/// <summary>
		/// The Word application the add-in is loaded into; null while not loaded.
		/// </summary>
		public static ApplicationClass Word = null;

		static TextWriterTraceListener logListener = null;

		InkGesturesCtl inkGesturesCtl = null;

		public Connect()
		{
		}

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			Word = (ApplicationClass)application;
			EnableLogging(Options.ReadWriteDebug());
			Trace.WriteLine("OnConnection: " + connectMode);

			inkGesturesCtl = InkGesturesCtl.GetInstance(Word);
			inkGesturesCtl.Initialize();
		}

		public void OnDisconnection(ext_DisconnectMode removeMode, ref Array custom)
		{
			Trace.WriteLine("OnDisconnection: " + removeMode);
			if(inkGesturesCtl != null)
			{
				inkGesturesCtl.RemoveToolbars();
				inkGesturesCtl.Dispose();
				InkGesturesCtl.Release();
				inkGesturesCtl = null;
			}
			Word = null;
			EnableLogging(false);
		}

		public void OnAddInsUpdate(ref Array custom)
		{
		}

		public void OnStartupComplete(ref Array custom)
		{
		}

		public void OnBeginShutdown(ref Array custom)
		{
			if(inkGesturesCtl != null)
				inkGesturesCtl.RemoveToolbars();
		}

		/// <summary>
		/// Sends the debug trace to InkGestures.log beside the add-in's assembly (true) or stops it.
		/// </summary>
		public static void EnableLogging(bool enable)
		{
			if(enable == (logListener != null))
				return;
			if(enable)
			{
				string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				logListener = new TextWriterTraceListener(Path.Combine(dir, "InkGestures.log"));
				Trace.Listeners.Add(logListener);
				Trace.AutoFlush = true;
			}
			else
			{
				Trace.Listeners.Remove(logListener);
				logListener.Close();
				logListener = null;
			}
		}
	}
}
