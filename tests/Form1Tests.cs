/*
 * Drives Form1 through its configure button against a fake Netscape install and checks the files
 * it leaves and the text it writes to txtStatus. Each test works in its own random folder under
 * the temp path: the constructor creates it and makes it the working directory, and Dispose
 * switches back and deletes it. LayOutInstall must run before ClickConfigure so there are files
 * for the three steps to act on. The Escape test starts the built PrefsPatch.exe under mono and
 * sends it keystrokes with xdotool.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Netscape_Patch_for_Mirapoint;
using Xunit;

namespace PrefsPatch.Tests
{
    // One class, so xunit runs these tests one after another. Each starts in a new empty working
    // directory, where the program's Windows paths are plain names under Mono.
    public class Form1Tests : IDisposable
    {
        private const string PrefsA = "\\Netscape/Users/a/prefs.js";
        /// <summary>
        /// Lies one folder below PrefsA's folder, so the status text lists it after PrefsA.
        /// </summary>
        private const string PrefsB = "\\Netscape/Users/a/old/prefs.js";
        private const string Cfg = "\\Netscape/netscape.cfg";
        private const string StagedPrefs = "c:\\temp\\netscapefix\\newprefs.js";
        private const string StagedCfg = "c:\\temp\\netscapefix\\netscape.cfg";
        /// <summary>
        /// The temporary copy step two writes. One test puts a directory here so that the write
        /// fails.
        /// </summary>
        private const string TempPrefs = "c:\\temp\\netscapefix\\prefs.js";
        /// <summary>
        /// Step one appends this line to every prefs.js, so the tests look for it, followed by a
        /// newline, at each file's end.
        /// </summary>
        private const string Staged = "user_pref(\"mail.server_type\", 0);";

        /// <summary>
        /// Read when the field is initialised, before the constructor changes the working
        /// directory, so Dispose can switch back.
        /// </summary>
        private readonly string home = Environment.CurrentDirectory;
        private readonly string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public Form1Tests()
        {
            Directory.CreateDirectory(work);
            Environment.CurrentDirectory = work;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = home;
            // The delete is recursive, so it also removes everything the form wrote during the
            // test.
            Directory.Delete(work, true);
        }

        private static void Write(string name, string text)
        {
            // GetFullPath resolves the name against the test's working directory, and the parent
            // folders are created because WriteAllText does not create them.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(name)));
            File.WriteAllText(name, text);
        }

        // Two prefs.js, one a folder below the other, one netscape.cfg and the staged inputs.
        private static void LayOutInstall()
        {
            // The copland and strauss host names are what step two rewrites.
            Write(PrefsA, "user_pref(\"network.hosts.pop_server\", \"copland.campus.example\");\n");
            Write(PrefsB, "user_pref(\"network.hosts.smtp_server\", \"strauss.campus.example\");\n");
            // "old" and "staged" show which netscape.cfg ended up installed.
            Write(Cfg, "old");
            Write(StagedPrefs, Staged);
            Write(StagedCfg, "staged");
        }

        private static Form1 ClickConfigure()
        {
            var form = new Form1();
            // PerformClick only raises Click on a control that can be selected, and that needs the
            // form to be shown.
            form.Show();
            form.btnConfig.PerformClick();
            return form;
        }

        [Fact]
        public void StartShowsTheLoadMessageUnderTheFormsTitleAndIcon()
        {
            using (var form = new Form1())
            {
                form.Show();
                Assert.StartsWith("You must have all instances of Netscape closed", form.txtStatus.Text);
                Assert.Equal("Netscape 4.7 Patch", form.Text);
                // The form's icon is expected at 16 by 16.
                Assert.Equal(new Size(16, 16), form.Icon.Size);
            }
        }

        [Fact]
        public void EscapeClicksExitWhichEndsTheProgram()
        {
            // UseShellExecute is false so that mono runs directly and this Process object tracks
            // it. The path is quoted in case it contains spaces.
            var program = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrefsPatch.exe") + "\"") { UseShellExecute = false });
            try
            {
                // A window of the same title may still be closing, so Escape goes to every match
                // until the program ends.
                for (int i = 0; i < 20 && !program.WaitForExit(1000); i++)
                {
                    // --sync makes xdotool wait until a window with that title exists, and %@
                    // sends Escape to every match. Each call is given at most 20 seconds.
                    Process.Start("xdotool", "search --sync --name \"Netscape 4.7 Patch\" key --window %@ Escape").WaitForExit(20000);
                }
                Assert.Equal(0, program.ExitCode);
            }
            finally
            {
                if (!program.HasExited)
                {
                    // Kills the program if it is still running, so no process outlives the test.
                    program.Kill();
                }
            }
        }

        [Fact]
        public void StepOneAppendsTheStagedPrefsToEveryPrefsJsDepthFirstAndListsEach()
        {
            LayOutInstall();
            using (var form = ClickConfigure())
            {
                Assert.EndsWith(Staged + Environment.NewLine, File.ReadAllText(PrefsA));
                Assert.EndsWith(Staged + Environment.NewLine, File.ReadAllText(PrefsB));
                // The status text uses \r\n on every platform. "Replacing" marks where step two's
                // output begins.
                Assert.StartsWith("Modifying prefs.js file to Campus email requirements...\r\n" + PrefsA + "\r\n" + PrefsB + "\r\nReplacing", form.txtStatus.Text);
            }
        }

        [Fact]
        public void StepTwoRewritesCoplandAndStraussToMailAndSavesEachFile()
        {
            LayOutInstall();
            using (var form = ClickConfigure())
            {
                // StartsWith shows that the rewritten host line stays first, with the staged text
                // after it.
                Assert.StartsWith("user_pref(\"network.hosts.pop_server\", \"mail.campus.example\");", File.ReadAllText(PrefsA));
                Assert.StartsWith("user_pref(\"network.hosts.smtp_server\", \"mail.campus.example\");", File.ReadAllText(PrefsB));
                Assert.Contains(PrefsA + "\r\nFile Saved!\r\n", form.txtStatus.Text);
                Assert.Contains(PrefsB + "\r\nFile Saved!\r\n", form.txtStatus.Text);
            }

            // A prefs.js that cannot be read is skipped, and the ones after it are still rewritten.
            LayOutInstall();
            // The lock is held through the click with FileShare.None, so step two cannot read
            // PrefsA.
            using (new FileStream(PrefsA, FileMode.Open, FileAccess.Read, FileShare.None))
            using (var form = ClickConfigure())
            {
                Assert.Contains(PrefsB + "\r\nFile Saved!\r\n", form.txtStatus.Text);
            }

            // Where the temporary copy cannot be written, the prefs.js stays.
            LayOutInstall();
            // The earlier click in this test already wrote the temporary copy, so it is deleted
            // before a directory takes its name.
            File.Delete(TempPrefs);
            Directory.CreateDirectory(TempPrefs);
            using (ClickConfigure())
            {
                Assert.Contains("copland", File.ReadAllText(PrefsA));
            }
        }

        [Fact]
        public void StepThreeReplacesEachNetscapeCfgThenDeletesTheStagedOne()
        {
            LayOutInstall();
            using (var form = ClickConfigure())
            {
                Assert.Equal("staged", File.ReadAllText(Cfg));
                // The staged netscape.cfg is deleted once it has been copied over the installed
                // one.
                Assert.False(File.Exists(StagedCfg));
                Assert.EndsWith(Cfg + "\r\nUpdate complete!  You can exit this application now.\r\n", form.txtStatus.Text);
                // After a run, Configure is disabled and only Exit is left enabled.
                Assert.False(form.btnConfig.Enabled);
                Assert.True(form.btnExit.Enabled);
            }

            // The staged netscape.cfg is gone now, so a second run keeps the installed one.
            Write(Cfg, "old");
            using (ClickConfigure())
            {
                Assert.Equal("old", File.ReadAllText(Cfg));
            }
        }

        [Fact]
        public void NoInstallOrNoStagedPrefsReportsStepOneAndTheNextStepsStillRun()
        {
            // The working directory is empty here, so all three steps find nothing to do.
            using (var form = ClickConfigure())
            {
                Assert.Contains("No prefs.js files found, moving on to next step...\r\n", form.txtStatus.Text);
                Assert.Contains("No instances of copland found, moving on to next step...\r\n", form.txtStatus.Text);
                Assert.EndsWith("Configuration not required.  You can exit now.\r\n", form.txtStatus.Text);
            }

            LayOutInstall();
            // When the staged prefs are missing, step one reports no prefs.js files even though
            // two exist, yet step two still rewrites and saves them.
            File.Delete(StagedPrefs);
            using (var form = ClickConfigure())
            {
                Assert.Contains("No prefs.js files found, moving on to next step...\r\n", form.txtStatus.Text);
                Assert.Contains(PrefsA + "\r\nFile Saved!\r\n", form.txtStatus.Text);
                Assert.EndsWith("Update complete!  You can exit this application now.\r\n", form.txtStatus.Text);
            }
        }

        [Fact]
        public void NoNetscapeCfgFoundSaysConfigurationWasNotRequired()
        {
            LayOutInstall();
            // Only netscape.cfg is missing, and that alone decides the closing message.
            File.Delete(Cfg);
            using (var form = ClickConfigure())
            {
                Assert.EndsWith("Configuration not required.  You can exit now.\r\n", form.txtStatus.Text);
                Assert.False(form.btnConfig.Enabled);
                Assert.True(form.btnExit.Enabled);
            }
        }

        [Fact]
        public void TheFileHelpersReportAFailedReadOrWrite()
        {
            // The form is never shown, because these helpers are called directly.
            using (var form = new Form1())
            {
                string errInfo = "";
                // A missing file gives null and leaves a message in errInfo, which is passed by
                // ref.
                Assert.Null(form.GetFileContents("missing.js", ref errInfo));
                Assert.NotEqual("", errInfo);
                // The save fails because the folder "missing" does not exist.
                Assert.False(form.SaveTextToFile("text", Path.Combine("missing", "prefs.js")));
            }
        }
    }
}
