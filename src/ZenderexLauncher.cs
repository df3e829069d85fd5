/*
 * Shows an embedded image full screen in a black, borderless, topmost window, then starts
 * Zenderex.exe once that window closes and brings its first visible window to the front. Main
 * builds the card window and runs a WPF Application on it. Application.Run blocks until the window
 * closes, so StartIntro only runs afterward. StartIntro looks for the program beside the launcher
 * first, then in an out subfolder. It passes the started process id to BringProcessWindowForward,
 * which polls the top-level windows.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

/// <summary>
/// Displays the embedded intro card, runs Zenderex.exe when the card closes,
/// and brings the visible Zenderex window forward.
/// </summary>
internal static class ZenderexLauncher
{
  /// <summary>
  /// If no embedded resource has exactly this name, LoadCard returns null and Main shows an error
  /// and exits without launching anything.
  /// </summary>
  private const string CardResource = "Zenderex.Card.png";
  [DllImport("user32.dll")]
  private static extern bool EnumWindows(EnumWindowsCallback callback, IntPtr parameter);

  [DllImport("user32.dll")]
  private static extern bool IsWindowVisible(IntPtr window);

  [DllImport("user32.dll")]
  private static extern uint GetWindowThreadProcessId(IntPtr window, out uint processId);

  [DllImport("user32.dll")]
  private static extern bool ShowWindowAsync(IntPtr window, int command);

  [DllImport("user32.dll")]
  private static extern bool BringWindowToTop(IntPtr window);

  [DllImport("user32.dll")]
  private static extern bool SetForegroundWindow(IntPtr window);

  [DllImport("user32.dll")]
  private static extern bool AllowSetForegroundWindow(int processId);

  private delegate bool EnumWindowsCallback(IntPtr window, IntPtr parameter);

  /// <summary>
  /// Restores a minimized or maximized window when passed to ShowWindowAsync.
  /// </summary>
  private const int SwRestore = 9;

  [STAThread]
  private static void Main()
  {
    var card = LoadCard();
    if (card == null)
    {
      MessageBox.Show("The embedded intro card could not be loaded.", "GOBLINS");
      return;
    }

    var image = new Image
    {
      Source = card,
      Stretch = Stretch.Uniform,
      HorizontalAlignment = HorizontalAlignment.Center,
      VerticalAlignment = VerticalAlignment.Center
    };

    var window = new Window
    {
      Title = "GOBLINS - 4K INTRO",
      WindowStyle = WindowStyle.None,
      WindowState = WindowState.Maximized,
      ResizeMode = ResizeMode.NoResize,
      Background = Brushes.Black,
      Cursor = Cursors.None,
      Topmost = true,
      Content = image
    };

    var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5.0) };
    timer.Tick += delegate { timer.Stop(); window.Close(); };

    // The timer starts on first render, not at construction, so the five seconds count from when
    // the card is actually drawn.
    window.ContentRendered += delegate { timer.Start(); };
    // Stopping the timer before closing early keeps a later Tick from calling Close a second time.
    window.KeyDown += delegate { timer.Stop(); window.Close(); };
    window.MouseDown += delegate { timer.Stop(); window.Close(); };

    var application = new Application();
    application.Run(window);
    StartIntro();
  }

  private static BitmapImage LoadCard()
  {
    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(CardResource))
    {
      if (stream == null) return null;

      var image = new BitmapImage();
      image.BeginInit();
      // OnLoad decodes the whole image during EndInit, so the stream can be disposed when the
      // using block ends. Freeze then makes the bitmap read-only.
      image.CacheOption = BitmapCacheOption.OnLoad;
      image.StreamSource = stream;
      image.EndInit();
      image.Freeze();
      return image;
    }
  }

  private static void StartIntro()
  {
    string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
    string buildPath = Path.Combine(baseDirectory, "Zenderex.exe");
    string executablePath = File.Exists(buildPath)
      ? buildPath
      : Path.Combine(baseDirectory, "out", "Zenderex.exe");

    if (!File.Exists(executablePath))
    {
      MessageBox.Show("Zenderex.exe was not found beside the launcher or in the out folder.", "GOBLINS");
      return;
    }

    var process = Process.Start(new ProcessStartInfo
    {
      FileName = executablePath,
      WorkingDirectory = Path.GetDirectoryName(executablePath),
      UseShellExecute = true
    });

    if (process != null)
    {
      // Grants the new process permission to take the foreground itself, alongside the launcher's
      // own attempt below.
      AllowSetForegroundWindow(process.Id);
      BringProcessWindowForward(process.Id);
    }
  }

  private static void BringProcessWindowForward(int processId)
  {
    IntPtr introWindow = IntPtr.Zero;

    // Tries up to 100 times with 50 ms pauses, about five seconds in all, and stops at the first
    // visible window found. If none appears, nothing is brought forward.
    for (int attempt = 0; attempt < 100 && introWindow == IntPtr.Zero; attempt++)
    {
      EnumWindows(delegate(IntPtr window, IntPtr parameter)
      {
        uint windowProcessId;
        GetWindowThreadProcessId(window, out windowProcessId);
        if (windowProcessId == processId && IsWindowVisible(window))
        {
          introWindow = window;
          // Returning false ends the enumeration at the first match.
          return false;
        }
        return true;
      }, IntPtr.Zero);

      if (introWindow == IntPtr.Zero)
      {
        System.Threading.Thread.Sleep(50);
      }
    }

    if (introWindow != IntPtr.Zero)
    {
      // The window is restored before it is raised and focused, so a minimized window becomes
      // visible first.
      ShowWindowAsync(introWindow, SwRestore);
      BringWindowToTop(introWindow);
      SetForegroundWindow(introWindow);
    }
  }
}
