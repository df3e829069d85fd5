// Stand-in for the intro Zenderex.exe that the launcher starts: the real intro is an outside program
// that is not in this repository. It only opens one visible window and stays until that window closes.
using System;
using System.Windows.Forms;

internal static class Zenderex
{
  [STAThread]
  private static void Main()
  {
    Application.Run(new Form { Text = "Zenderex (stand-in)" });
  }
}
