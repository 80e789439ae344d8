using System.Configuration.Install;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;
using System;
using System.Diagnostics;
using Microsoft.Office.Interop.Word;
using System.IO;
using DradaZo.InkGestures;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DradaZo.InkGestures
{
/// <summary>
/// Lets the setup run this class as a custom action during uninstall.
/// </summary>
[RunInstaller(true)]
public class Uninstaller1 : System.Configuration.Install.Installer
{
    // Required designer variable.
    private object NULL = Type.Missing;
    private System.ComponentModel.Container components = null;

    public Uninstaller1()
    {
        // This call is required by the Designer.
        InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (null != components)) 
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
    }
    #endregion

    /// <summary>
    /// Removes the log, turns off debug logging, waits for Outlook and Word to close, then strips
    /// the add-in's controls from Word and saves that change. Any failure in the Word cleanup is
    /// swallowed so it never aborts the uninstall.
    /// </summary>
    public override void Uninstall ( System.Collections.IDictionary savedState )
    {
        base.Uninstall(savedState);

        // We want to delete log files for this domain
        string path = Assembly.GetExecutingAssembly().Location;
        // The log sits next to this assembly, so the file name is joined to the assembly's folder.
        string log = Path.Combine(Path.GetDirectoryName(path), "InkGestures.log");

        if (File.Exists(log))
        {
            // A locked or already removed log file must not stop the uninstall.
            try
            {
                File.Delete(log);
            }
            catch
            {
            }
        }

        turnOffLogging();

        // Do not proceed with uninstallation until Word is shutdown
        Process[] processes = null;
        try
        {
            // Outlook is checked too because it can keep Word running in the background as its
            // editor.
            processes = Process.GetProcessesByName("OUTLOOK");
            while (processes != null && processes.Length > 0)
            {
                DialogResult ret = MessageBox.Show(null, "Please shut down Microsoft Outlook before continuing", "Outlook Running", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
                if (ret == DialogResult.Cancel)
                {
                    // Throwing InstallException is how a custom action tells the setup to abort.
                    throw new InstallException("Cancelling installation of InkGestures.");
                }
                processes = Process.GetProcessesByName("OUTLOOK");
            }

            processes = Process.GetProcessesByName("WINWORD");
            while (processes != null && processes.Length > 0)
            {
                DialogResult ret = MessageBox.Show(null, "Please shut down Microsoft Word before continuing", "Word Running", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
                if (ret == DialogResult.Cancel)
                {
                    throw new InstallException("Cancelling uninstall of InkGestures.");
                }
                processes = Process.GetProcessesByName("WINWORD");
            }
        }
        catch (System.InvalidOperationException)
        {
            // With no process list there is no check to repeat, so the user is asked once and OK
            // goes on without checking.
            DialogResult ret = MessageBox.Show(null, "The uninstaller is unable to determine if Microsoft Outlook or Word is currently running. Please shut down all instances of Microsoft Outlook or Word before continuing.", "Unable to Enumerate Processes", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            if (ret == DialogResult.Cancel)
            {
                throw new InstallException("Cancelling uninstall of InkGestures.");
            }
        }

        try
        {
            Microsoft.Office.Interop.Word.Application app = null;
            try
            {
                // Starting a fresh Word instance is only safe here because both loops above waited
                // until no Word process was left.
                app = new Microsoft.Office.Interop.Word.Application();

                ////////////////////////////////////////////////////////////
                /// clean up UI
                ///
                if (app == null)
                    return;

                Microsoft.Office.Core.CommandBar commandBar = null;
                Microsoft.Office.Core.CommandBarControl ctrl = null;

                /// 
                ////////////////////////////////////////////////////////////
                /// first the gestures on/off button on the "Ink Annotations" 
                /// command bar
                commandBar = app.CommandBars[InkGesturesStrings.InkAnnotationsCommandBarString];

                if (commandBar != null)
                {
                    // The last argument false searches only the bar's top level.
                    ctrl = commandBar.FindControl(Microsoft.Office.Core.MsoControlType.msoControlButton, NULL, OfficeControlTags.ToggleGesturesTag, NULL, false);
                    if (ctrl != null)
                    {
                        ctrl.Delete(Type.Missing);
                        // Each COM reference is released right away so this hidden Word instance
                        // can shut down after Quit. Only a COM object has one (Mono throws otherwise).
                        if (Marshal.IsComObject(ctrl)) Marshal.ReleaseComObject(ctrl);
                    }

                    if (Marshal.IsComObject(commandBar)) Marshal.ReleaseComObject(commandBar);
                }

                
                /// 
                ////////////////////////////////////////////////////////////
                /// now the on/off option and the options item in the "Tools" menu
                commandBar = app.CommandBars[InkGesturesStrings.ToolsMenuString];

                if (commandBar != null)
                {
                    ctrl = commandBar.FindControl(Microsoft.Office.Core.MsoControlType.msoControlButton, NULL, OfficeControlTags.ToggleGesturesMenuTag, NULL, false);
                    if (ctrl != null)
                    {
                        ctrl.Delete(Type.Missing);
                        if (Marshal.IsComObject(ctrl)) Marshal.ReleaseComObject(ctrl);
                    }

                    ctrl = commandBar.FindControl(Microsoft.Office.Core.MsoControlType.msoControlButton, NULL, OfficeControlTags.OptionsMenuTag, NULL, false);
                    if (ctrl != null)
                    {
                        ctrl.Delete(Type.Missing);
                        if (Marshal.IsComObject(ctrl)) Marshal.ReleaseComObject(ctrl);
                    }

                    if (Marshal.IsComObject(commandBar)) Marshal.ReleaseComObject(commandBar);
                }

                /// 
                ////////////////////////////////////////////////////////////
                /// the "Gesture Help" item added to the top level "Help" menu
                commandBar = app.CommandBars[InkGesturesStrings.HelpMenuString];

                if (commandBar != null)
                {
                    ctrl = commandBar.FindControl(Microsoft.Office.Core.MsoControlType.msoControlButton, NULL, OfficeControlTags.GesturesHelpBtnTag, NULL, false);
                    if (ctrl != null)
                    {
                        ctrl.Delete(Type.Missing);
                        if (Marshal.IsComObject(ctrl)) Marshal.ReleaseComObject(ctrl);
                    }

                    if (Marshal.IsComObject(commandBar)) Marshal.ReleaseComObject(commandBar);
                }
            }
            finally
            {
                // Runs even if a lookup threw, so the started Word instance is always told to
                // quit.
                if (app != null)
                {
                    // save the changes made to the command bars
                    object originalSavingState = WdSaveOptions.wdSaveChanges;

                    // Shutdown the app
                    ((Microsoft.Office.Interop.Word._Application)app).Quit(ref originalSavingState, ref NULL, ref NULL);
                    app = null;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Writes the string "False" to the add-in's WriteDebugLog setting under HKCU. Registry errors
    /// are ignored and leave the setting as it was.
    /// </summary>
    private void turnOffLogging()
    {
        RegistryKey key = null;
        //try to create a suitable registry key
        try
        {
            // CreateSubKey opens each key if it exists and creates it if not.
            key = Registry.CurrentUser.CreateSubKey(@"Software\DradaZo\InkGestures");
        }
        catch (ArgumentNullException)
        {
        }
        catch (System.Security.SecurityException)
        {
        }
        catch (ArgumentException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }

        //nothing to do without a suitable registry key
        if (key == null)
        {
            return;
        }

        //switch the debug log off in the registry
        if (key != null)
        {
            key.SetValue("WriteDebugLog", false.ToString());
            key.Flush();
            key.Close();
            key = null;
        }
    }
}
}
