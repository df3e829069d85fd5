/*
 * Loads the built launcher assembly, reads the resource name it uses for its card, and checks that
 * the resource exists and begins with the eight-byte PNG file signature.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

public class CardResourceTests
{
  [Fact]
  public void LauncherEmbedsTheCardItLoadsAsPng()
  {
    var launcher = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "ZenderexLauncher.exe"));
    // GetRawConstantValue works only while CardResource is a const field; a static readonly field
    // would make this throw.
    var name = (string)launcher.GetType("ZenderexLauncher", true)
      .GetField("CardResource", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();

    // LoadCard opens the same manifest resource; a missing card gives null here.
    using (var stream = launcher.GetManifestResourceStream(name))
    {
      Assert.NotNull(stream);
      var signature = new byte[8];
      // A resource shorter than eight bytes fails here.
      Assert.Equal(8, stream.Read(signature, 0, 8));
      Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, signature);
    }
  }
}
