using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DradaZo.InkGestures;
using Xunit;

namespace DradaZo.Tests
{
	/// <summary>
	/// The Windows API answers the jobs rest on, asked through the project's own declarations
	/// (each assembly's .config maps user32/kernel32 to libwin32stub.so).
	/// </summary>
	public class Win32StubTests
	{
		class InstallerTabletCheck : Installer1
		{
			public bool Tablet { get { return IsRunningOnTablet(); } }
		}

		class SystemStateTabletCheck : DradaZo.SystemState.Form1
		{
			public bool Tablet { get { return IsRunningOnTablet(); } }
		}

		[Fact]
		public void TabletChecksFollowTheTabletSetting()
		{
			string saved = Environment.GetEnvironmentVariable("TABLET_PC");
			try
			{
				using (InstallerTabletCheck installer = new InstallerTabletCheck())
				using (SystemStateTabletCheck systemState = new SystemStateTabletCheck())
				{
					Environment.SetEnvironmentVariable("TABLET_PC", "1");
					Assert.True(installer.Tablet);
					Assert.True(systemState.Tablet);

					Environment.SetEnvironmentVariable("TABLET_PC", null);
					Assert.False(installer.Tablet);
					Assert.False(systemState.Tablet);

					Environment.SetEnvironmentVariable("TABLET_PC", "0");
					Assert.False(installer.Tablet);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("TABLET_PC", saved);
			}
		}

		[Fact]
		public void MachineIdHashIsThisProcessorsArchitectureLevelAndRevision()
		{
			// On x86-64: AMD64 (9), the CPU family as the level, model << 8 | stepping as the revision,
			// read back through LicensedApp's own SYSTEM_INFO layout.
			string cpu = File.ReadAllText("/proc/cpuinfo");
			Func<string, int> field = name => int.Parse(Regex.Match(cpu, "^" + name + @"\s*: (\d+)", RegexOptions.Multiline).Groups[1].Value);
			int expected = 9 + field("cpu family") + (field("model") << 8 | field("stepping"));
			Assert.Equal(expected, new LicensedApp().GenerateMachineIDHash());
		}

		[Fact]
		public void ClientRectAndClientToScreenAnswerForTheRealWindow()
		{
			Win32Stub.WindowSystem.Install();
			using (Form form = new Form())
			{
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(120, 90);
				form.ClientSize = new Size(400, 300);
				Panel pane = new Panel();
				pane.SetBounds(30, 40, 200, 150);
				form.Controls.Add(pane);
				form.Show();
				Application.DoEvents();

				Win32.RECT rect = new Win32.RECT();
				Assert.NotEqual(0, Win32.GetClientRect(form.Handle, ref rect));
				Assert.Equal(new[] { 0, 0, 400, 300 }, new[] { rect.left, rect.top, rect.right, rect.bottom });

				Win32.POINT pt = new Win32.POINT();
				pt.x = 5;
				pt.y = 6;
				Assert.NotEqual(0, Win32.ClientToScreen(pane.Handle, ref pt));
				Assert.Equal(form.PointToScreen(new Point(35, 46)), new Point(pt.x, pt.y));

				// A handle that is no window fails, as on Windows.
				Assert.Equal(0, Win32.GetClientRect((IntPtr)1, ref rect));
				Assert.Equal(0, Win32.ClientToScreen((IntPtr)1, ref pt));
			}
		}
	}
}
