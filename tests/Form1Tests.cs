using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Netscape_Patch_for_Mirapoint;
using Xunit;

namespace PrefsPatch.Tests
{
    // One class, so xunit runs these tests one after another.
    public class Form1Tests
    {
        [Fact]
        public void StartShowsTheLoadMessageUnderTheFormsTitleAndIcon()
        {
            using (var form = new Form1())
            {
                form.Show();
                Assert.StartsWith("You must have all instances of Netscape closed", form.txtStatus.Text);
                Assert.Equal("Netscape 4.7 Patch", form.Text);
                Assert.Equal(new Size(16, 16), form.Icon.Size);
            }
        }

        [Fact]
        public void EscapeClicksExitWhichEndsTheProgram()
        {
            var program = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrefsPatch.exe") + "\"") { UseShellExecute = false });
            try
            {
                // A window of the same title may still be closing, so Escape goes to every match
                // until the program ends.
                for (int i = 0; i < 20 && !program.WaitForExit(1000); i++)
                {
                    Process.Start("xdotool", "search --sync --name \"Netscape 4.7 Patch\" key --window %@ Escape").WaitForExit(20000);
                }
                Assert.Equal(0, program.ExitCode);
            }
            finally
            {
                if (!program.HasExited)
                {
                    program.Kill();
                }
            }
        }
    }
}
