using System.Drawing;
using Microsoft.Win32;
using System;
using System.Text;

namespace DradaZo.InkGestures
{
  /// <summary>
  /// Application options stored in the registry.
  /// </summary>
  public class Options : IDisposable
  {
    /// <summary>
    /// Default pen color: Red
    /// </summary>
    public static Color DefaultPenColor = Color.Red;

    /// <summary>
    /// Singleton instance for usage in static methods
    /// </summary>
    private static Options instance = new Options();

    public const string PenColorKey = "PenColor";
    public const string LogPathKey = "LogPath";
    public const string WriteDebugLogKey = "WriteDebugLog";
    public const string CustomColorsKey = "CustomColors";
    public const string ShowIntroDlgKey = "ShowIntroDlg";
    public const string EnableGesturesOnLaunchKey = "EnableGesturesOnLaunch";
    public const string SaveWindowStateKey = "SaveWindowState";
    public const string FirstRunKey = "FirstRun";
    public const string ShowExpiredMsgKey = "ShowExpiredMsg";
    public const string EnabledGesturesKey = "EnabledGestures";
    /// <summary>
    /// These names are the registry value names. Renaming one leaves values already stored under
    /// the old name unread.
    /// </summary>
    public const string ShowFeedbackKey = "ShowFeedback";
    
    /// <summary>
    /// Reads debug writing option
    /// </summary>
    /// <returns></returns>
    public static bool ReadWriteDebug()
    {
      // Each static method forwards to the single private instance, so all callers share one
      // registry key.
      return instance.readWriteDebug();
    }

    /// <summary>
    /// Reads debug writing option
    /// </summary>
    /// <returns></returns>
    private bool readWriteDebug()
    {
      // A missing value turns debug logging off and stores False.
      return readBoolOption(WriteDebugLogKey, false);
    }

    /// <summary>
    /// Saves debug logging option
    /// </summary>
    /// <param name="b"></param>
    public static void SaveWriteDebug(bool b)
    {
      instance.saveWriteDebug(b);
    }
    
    /// <summary>
    ///  Saves debug logging option
    /// </summary>
    /// <param name="b"></param>
    private void saveWriteDebug(bool b)
    {
      writeBoolOption(WriteDebugLogKey, b);
    }

    /// <summary>
    /// Reads show feedback option
    /// </summary>
    /// <returns></returns>
    public static bool GetShowFeedback()
    {
      return instance.getShowFeedback();
    }

    /// <summary>
    /// Reads show feedback option
    /// </summary>
    /// <returns></returns>
    private bool getShowFeedback()
    {
      // A missing value hides feedback and stores False.
      return readBoolOption(ShowFeedbackKey, false);
    }

    /// <summary>
    /// Saves show feedback option
    /// </summary>
    /// <param name="b"></param>
    public static void SaveShowFeedback(bool b)
    {
      instance.saveShowFeedback(b);
    }
    
    /// <summary>
    ///  Saves show feedback option
    /// </summary>
    /// <param name="b"></param>
    private void saveShowFeedback(bool b)
    {
      writeBoolOption(ShowFeedbackKey, b);
    }

    /// <summary>
    /// Reads first run flag
    /// </summary>
    /// <returns></returns>
    public static bool GetFirstRun()
    {
      return instance.getFirstRun();
    }
    
    /// <summary>
    /// Reads firstrun flag
    /// </summary>
    /// <returns></returns>
    private bool getFirstRun()
    {
      // Defaults to true when the value is missing. The first call returns true and stores false,
      // so later calls and later launches return false.
      bool b = readBoolOption(FirstRunKey, true);
      // This write consumes the flag. Calling GetFirstRun only to inspect it would hide the first
      // run from the next caller.
      if (b)
        WriteBoolOption(FirstRunKey, false);
      return b;
    }

    /// <summary>
    /// Saves show expired message option
    /// </summary>
    /// <param name="b"></param>
    public static void SaveShowExpiredMsg(bool b)
    {
      instance.saveShowExpiredMsg(b);
    }
    
    /// <summary>
    ///   Saves show expired message option
    /// </summary>
    /// <param name="b"></param>
    private void saveShowExpiredMsg(bool b)
    {
      writeBoolOption(ShowExpiredMsgKey, b);
    }
    
    /// <summary>
    /// Reads show expired message option
    /// </summary>
    /// <returns></returns>
    public static bool ReadShowExpiredMsg()
    {
      if (instance == null)
        return false;
      return instance.readShowExpiredMsg();
    }

    /// <summary>
    /// Reads show expired message option
    /// </summary>
    /// <returns></returns>
    private bool readShowExpiredMsg()
    {
      if (instance == null)
        return false;
      // A missing value means the expired message is shown, and True is stored.
      return instance.readBoolOption(ShowExpiredMsgKey, true);
    }

    /// <summary>
    /// Saves savewindowstate option
    /// </summary>
    /// <param name="b"></param>
    public static void SaveSaveWindowState(bool b)
    {
      instance.saveSaveWindowState(b);
    }
    
    /// <summary>
    /// Saves save window state option
    /// </summary>
    /// <param name="b"></param>
    private void saveSaveWindowState(bool b)
    {
      writeBoolOption(SaveWindowStateKey, b);
    }
    
    /// <summary>
    /// Reads save window state option
    /// </summary>
    /// <returns></returns>
    public static bool ReadSaveWindowState()
    {
      return instance.readSaveWindowState();
    }

    /// <summary>
    /// Reads save window state option
    /// </summary>
    /// <returns></returns>
    private bool readSaveWindowState()
    {
     // A missing value means window state is not saved.
     return readBoolOption(SaveWindowStateKey, false);
    }

    /// <summary>
    /// Saves show intro dlg option
    /// </summary>
    /// <param name="b"></param>
    public static void SaveShowIntroDlg(bool b)
    {
      instance.saveShowIntroDlg(b);
    }
    
    /// <summary>
    /// Saves show intro dlg option
    /// </summary>
    /// <param name="b"></param>
    private void saveShowIntroDlg(bool b)
    {
      writeBoolOption(ShowIntroDlgKey, b);
    }
    
    /// <summary>
    /// Reads show intro dlg option
    /// </summary>
    /// <returns></returns>
    public static bool ReadShowIntroDlg()
    {
      return instance.readShowIntroDlg();
    }

    /// <summary>
    /// Reads show intro dlg option
    /// </summary>
    /// <returns></returns>
    private bool readShowIntroDlg()
    {
     // A missing value means the intro dialog is shown.
     return readBoolOption(ShowIntroDlgKey, true);
    }

    /// <summary>
    /// Saves string of semicolon separated enabled gesture IDs
    /// </summary>
    /// <param name="enabledGesturesCollection">string of semicolon separated enabled gesture IDs</param>
    public static void SaveEnabledGestures(string enabledGesturesCollection)
    {
      instance.saveEnabledGestures(enabledGesturesCollection);
    }

    /// <summary>
    /// Saves string of semicolon separated enabled gesture IDs
    /// </summary>
    /// <param name="enabledGesturesCollection">string of semicolon separated enabled gesture IDs</param>
    private void saveEnabledGestures(string enabledGesturesCollection)
    {
      // The string is stored as given. Splitting on semicolons is left to whoever reads it back.
      writeOption(EnabledGesturesKey, enabledGesturesCollection);
    }

    /// <summary>
    /// Returns the string of semicolon separated enabled gesture IDs
    /// </summary>
    /// <returns>the string of semicolon separated enabled gesture IDs</returns>
    public static string ReadEnabledGestures()
    {
      return instance.readEnabledGestures();
    }

    /// <summary>
    /// Returns the string of semicolon separated enabled gesture IDs
    /// </summary>
    /// <returns>the string of semicolon separated enabled gesture IDs</returns>
    private string readEnabledGestures()
    {
      // Returns null until a list has been saved. Unlike the bool options, no default is written
      // back.
      return readStringOption(EnabledGesturesKey);
    }

    /// <summary>
    /// Enable gestures on launch
    /// </summary>
    /// <param name="b">enable on launch</param>
    public static void SaveEnableGesturesOnLaunch(bool b)
    {
      instance.saveEnableGesturesOnLaunch(b);
    }

    /// <summary>
    /// Enable gestures on launch
    /// </summary>
    /// <param name="b">enable on launch</param>
    private void saveEnableGesturesOnLaunch(bool b)
    {
        // bool.ToString stores "True" or "False". readBoolOption parses with bool.Parse, which
        // ignores case and surrounding whitespace.
        writeOption(EnableGesturesOnLaunchKey, b.ToString());
    }
    /// <summary>
    /// Returns enable gestures on launch option
    /// </summary>
    /// <returns>enable gestures on launch?</returns>
    public static bool ReadEnableGesturesOnLaunch()
    {
      return instance.readEnableGesturesOnLaunch();
    }
    
    /// <summary>
    /// Returns enable gestures on launch option
    /// </summary>
    /// <returns>enable gestures on launch?</returns>
    private bool readEnableGesturesOnLaunch()
    {
      // A missing value means gestures start disabled.
      return instance.readBoolOption(EnableGesturesOnLaunchKey, false);
    }

    /// <summary>
    /// Save custom colors list
    /// </summary>
    /// <param name="colors"></param>
    public static void SaveCustomColors(int[] colors)
    {
      instance.saveCustomColors(colors);
    }
    
    /// <summary>
    /// Save custom colors list
    /// </summary>
    /// <param name="colors"></param>
    private void saveCustomColors(int[] colors)
    {
      // The colors array must not be null. An array like {10, 20, 30} is stored as the single
      // string "10,20,30", and an empty array stores an empty string.
      StringBuilder sb = new StringBuilder();
      for(int i=0; i<colors.Length; i++)
      {
        sb.Append(colors[i]);
        if(i<colors.Length-1)
          sb.Append(",");
      }
      writeOption(CustomColorsKey, sb.ToString());
    }

    /// <summary>
    /// Read custom colors list
    /// </summary>
    /// <returns></returns>
    public static int[] ReadCustomColors()
    {
      object obj = ReadOption(CustomColorsKey);
      if((obj != null) && (obj is string))
      {
        string s=(string)obj;
        // An empty stored string means no custom colors, so this returns null rather than an empty
        // array.
        if((s == null) || (s.Length == 0))
          return null;
        string[] sArr = s.Split(',');
        if(sArr.Length == 0)
          return null;
        int[] nArr = new int[sArr.Length];
        for(int i=0; i<sArr.Length; i++)
        {
          try
          {
            // An entry that fails to parse is left as 0 instead of being dropped. "5,x,7" reads
            // back as {5, 0, 7}, so the array length always equals the number of stored entries.
            nArr[i]=int.Parse(sArr[i]);
          }
          catch(Exception)
          {
          }
        }
        return nArr;
      }
      // A missing value, or one stored as a non-string kind, also yields null.
      return null;
    }

    /// <summary>
    /// Saves log path option
    /// </summary>
    /// <param name="path"></param>
    public static void SaveLogPath(string path)
    {
      instance.saveLogPath(path);
    }

    /// <summary>
    /// Saves log path option
    /// </summary>
    /// <param name="path"></param>
    private void saveLogPath(string path)
    {
      // The path must not be null, because the write passes it straight to SetValue.
      WriteOption(LogPathKey, path);
    }
    /// <summary>
    /// Reads log path option
    /// </summary>
    /// <returns></returns>
    public static string GetLogPath()
    {
      return instance.getLogPath();
    }
    
    /// <summary>
    /// Reads log path option
    /// </summary>
    /// <returns></returns>
    private string getLogPath()
    {
      // Returns null when no log path has been saved or when the stored value is not a string.
      return readStringOption(LogPathKey);
    }

    /// <summary>
    /// Writes bool option
    /// </summary>
    /// <param name="key"></param>
    /// <param name="b"></param>
    public static void WriteBoolOption(string key, bool b)
    {
      instance.writeBoolOption(key, b);
    }
    
    /// <summary>
    /// Writes bool option
    /// </summary>
    /// <param name="key"></param>
    /// <param name="b"></param>
    private void writeBoolOption(string key, bool b)
    {
      writeOption(key, b.ToString());
    }
    /// <summary>
    /// Reads bool option
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool ReadBoolOption(string key, bool defVal)
    {
      return instance.readBoolOption(key, defVal);
    }
    /// <summary>
    /// Reads bool option
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private bool readBoolOption(string key, bool defVal)
    {
      string s=readStringOption(key);
      if((s != null) && (s.Length > 0))
      {
        try
        {
          return bool.Parse(s);
        }
        catch(FormatException)
        { }
        catch(Exception)
        {}
      }
      // A missing, empty or unparseable value is overwritten with the default, so every bool read
      // also creates its registry value. Exceptions from bool.Parse are swallowed, so a corrupt
      // entry never reaches the caller.
      writeBoolOption(key, defVal);
      return defVal;
    }

    /// <summary>
    /// Saves pen color to the registry.
    /// </summary>
    /// <param name="color">color object</param>
    public static void SaveColor(Color color)
    {
      instance.saveColor(color);
    }
    
    /// <summary>
    /// Saves pen color to the registry
    /// </summary>
    /// <param name="color">color object</param>
    private void saveColor(Color color)
    {
      // Save a new option
      int intColor = color.ToArgb();
      // Boxing an int makes SetValue store a DWORD. readColor casts the value straight back to
      // int, so this entry must stay a DWORD. Color.Red becomes ARGB 0xFFFF0000, which is stored
      // as -65536.
      writeOption(PenColorKey, intColor);
    }

    /// <summary>
    /// Checks for pencolor registry entry. If one does not exist, saves the default
    /// </summary>
    /// <returns>the pencolor object</returns>
    public static Color ReadColor()
    {
      return instance.readColor();
    }
    
    /// <summary>
    /// Read pencolor from the registry. If one does not exist, saves the default
    /// </summary>
    /// <returns>pen color to return</returns>
    private Color readColor()
    {
      // Read the option
      object intColor = ReadOption(PenColorKey);
    
      // If nul, save default
      if (intColor == null)
      {
        // Saves default ink color.
        SaveColor(DefaultPenColor);
        // The default is written here, so the next read finds a stored value and takes the cast
        // path instead.
        return DefaultPenColor;
      }
      // Read it
      else
        return Color.FromArgb((int)intColor);
    }

    /// <summary>
    /// Handy method to read one option
    /// </summary>
    /// <param name="name">option name</param>
    /// <returns></returns>
    public static string ReadStringOption(string name)
    {
      return instance.readStringOption(name);
    }
    
    /// <summary>
    /// Handy method to read one option
    /// </summary>
    /// <param name="name">option name</param>
    /// <returns></returns>
    private string readStringOption(string name)
    {
      // return result
      return readOption(name) as string;
    }

    /// <summary>
    /// Handy method to read one option
    /// </summary>
    /// <param name="name">option name</param>
    /// <returns></returns>
    public static int ReadDwordOption(string name)
    {
      return instance.readDwordOption(name);
    }
    
    /// <summary>
    /// Handy method to read one option
    /// </summary>
    /// <param name="name">option name</param>
    /// <returns></returns>
    private int readDwordOption(string name)
    {
      // return result
      return (int)readOption(name);
    }

    /// <summary>
    /// Application registry key
    /// </summary>
    private static RegistryKey appRegKey = null;

    /// <summary>
    /// Read one option from registry. Handy when called from static methods outside 
    /// </summary>
    /// <param name="name">option name</param>
    /// <returns>option value</returns>
    public static object ReadOption(string name)
    {
      // return reading
      return instance.readOption(name);
    }

    /// <summary>
    /// Handy method to read one option
    /// </summary>
    /// <param name="name">option name</param>
    /// <returns></returns>
    private object readOption(string name)
    {
      // return result
      return readOption(name, null);
    }

    /// <summary>
    /// Read one option from registry
    /// </summary>
    /// <param name="name">option name</param>
    /// <param name="defVal">default value</param>
    /// <returns>option value</returns>
    public static object ReadOption(string name, object defVal)
    {
      return instance.readOption(name, defVal);
    }
    
    /// <summary>
    /// Read one option from registry
    /// </summary>
    /// <param name="name">option name</param>
    /// <param name="defVal">default value</param>
    /// <returns>option value</returns>
    private object readOption(string name, object defVal)
    {
      // Check if we are disposed
      if (appRegKey != null)
      {
        // Touching ValueCount on a closed key throws ObjectDisposedException. That exception is
        // the only signal that Dispose closed the shared key.
        try
        {
          // Test for disposal
          int test = appRegKey.ValueCount;
        }
        catch(ObjectDisposedException)
        {
          // Clearing the field makes the block below reopen the key, so options keep working after
          // Dispose.
          appRegKey = null;
        }
        catch(System.IO.IOException)
        {
          // Under Mono the key throws this instead once any other handle on it was closed.
          appRegKey = null;
        }
      }
        if (appRegKey == null)
      {
        // Open application registry key  
        try
        {
          // CreateSubKey opens each level if it exists and creates it otherwise. The path is
          // HKCU\Software\DradaZo\InkGestures, opened writable.
          appRegKey = Registry.CurrentUser.CreateSubKey(@"Software\DradaZo\InkGestures");
        }
        catch(System.ArgumentNullException)
        {}
        catch(System.Security.SecurityException)
        {}
        catch(System.ArgumentException)
        {}
        catch(ObjectDisposedException)
        {}
        catch(System.UnauthorizedAccessException)
        {}
        // If that failed, return null
        if (appRegKey == null)
          return null;
      }

      // Now read the value
      try
      {
        // GetValue returns defVal when the value is absent. Its runtime type follows the registry
        // kind: a string value gives string and a DWORD gives int. Read failures also end in null,
        // which callers treat like a missing value.
        return  appRegKey.GetValue(name, defVal);
      }
      catch (ArgumentException)
      {}
      catch (System.Security.SecurityException)
      {}
      catch(ObjectDisposedException)
      {
      }
      // Nothing to return
      return null;
    }
    
    /// <summary>
    /// Writes one option into registry
    /// </summary>
    /// <param name="name">option name</param>
    /// <param name="option">new value</param>
    public static void WriteOption(string name, object option)
    {
      // Call instance method
      instance.writeOption(name, option);
    }
    
    /// <summary>
    /// Writes one option into registry
    /// </summary>
    /// <param name="name">option name</param>
    /// <param name="option">new value</param>
    private void writeOption(string name, object option)
    {
      // Check if we are disposed
      if (appRegKey != null)
      {
        // Same disposal probe as in readOption. Reads and writes share one static key, so either
        // path may be the one that reopens it.
        try
        {
          // Test for disposal
          int test = appRegKey.ValueCount;
        }
        catch(ObjectDisposedException)
        {
          appRegKey = null;
        }
        catch(System.IO.IOException)
        {
          appRegKey = null;
        }
      }
        if (appRegKey == null)
      {
        // Open application registry key  
        try
        {
          appRegKey = Registry.CurrentUser.CreateSubKey(@"Software\DradaZo\InkGestures");
        }
        catch(System.ArgumentNullException)
        {}
        catch(System.Security.SecurityException)
        {}
        catch(System.ArgumentException)
        {}
        catch(ObjectDisposedException)
        {}
        catch(System.UnauthorizedAccessException)
        {}
        // If that failed, return
        if (appRegKey == null)
          return;
      }

      // Write the value
      if (appRegKey != null)
      {
        // Exceptions from SetValue are not caught and reach the caller. A null option makes it
        // throw ArgumentNullException.
        appRegKey.SetValue(name, option);
        // Flush commits the value at once instead of leaving the write to the registry's lazy
        // flush.
        appRegKey.Flush();
      }
    }

    /// <summary>
    /// Disposed flag
    /// </summary>
    private bool disposed = false;

    /// <summary>
    /// Disposes of appregkey
    /// </summary>
    public void Dispose()
    {
      // Closing the shared key does not end option use. The next read or write finds the closed
      // key and reopens it.
      Dispose(true);
      // Dispose(false) from the finalizer would do nothing, because only the disposing path closes
      // the key, so skipping the finalizer loses nothing.
      GC.SuppressFinalize(this);
    }
    
    
    /// <summary>
    /// Instance Dispose method
    /// </summary>
    /// <param name="disposing"></param>
    private void Dispose(bool disposing)
    {
      // Already disposed
      if (disposed)
        return;

      // Close the key
      if (disposing)
      {
        // flush
        if (appRegKey != null)
        {
          // flush
          appRegKey.Flush();
          // close
          appRegKey.Close();
        }
      }
      // Set the flags
      disposed = true;
    }

    
    /// <summary>
    /// Destructor
    /// </summary>
    ~Options()
    {
      // Dispose
      Dispose(false);
    }




    /// <summary>
    /// Default Constructor
    /// </summary>
    private Options()
    {}

  }
}
