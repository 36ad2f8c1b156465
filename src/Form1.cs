/*
 * Patches the browser's mail settings in every copy it finds under the Program Files "Netscape"
 * folder, all from one Configure click. The click handler runs three steps in order, each in its
 * own try block, so a failure only posts a status message and the next step still runs. First it
 * appends staged preferences to each prefs.js. Then it rewrites old server names in each prefs.js
 * through GetFileContents and SaveTextToFile, using a temporary copy. Last it overwrites each
 * netscape.cfg with a staged version. FindFiles builds every file list, and all staged inputs come
 * from c:\temp\netscapefix.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Netscape_Patch_for_Mirapoint
{
	/// <summary>
	/// Single window holding the intro label, the read-only status box and the Configure and Exit
	/// buttons.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
        [AccessedThroughProperty("txtStatus")]
        private TextBox _txtStatus;
        internal virtual TextBox txtStatus
        {
            get
            {
                return _txtStatus;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_txtStatus != null)
                {
                }

                _txtStatus = value;
                if (_txtStatus != null)
                {
                }
            }
        }
        [AccessedThroughProperty("lblTitle")]
        private Label _lblTitle;
        internal virtual Label lblTitle
        {
            get
            {
                return _lblTitle;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_lblTitle != null)
                {
                }

                _lblTitle = value;
                if (_lblTitle != null)
                {
                }
            }
        }
        [AccessedThroughProperty("btnConfig")]
        private Button _btnConfig;
        internal virtual Button btnConfig
        {
            get
            {
                return _btnConfig;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Unhooks the handler from the old button before hooking the new one, so
                // reassigning the control never leaves btnConfig_Click attached twice or attached
                // to a discarded button. InitializeComponent assigns through this property, which
                // is how the handler gets wired.
                if (_btnConfig != null)
                {
                    _btnConfig.Click -= btnConfig_Click;
                }

                _btnConfig = value;
                if (_btnConfig != null)
                {
                    _btnConfig.Click += btnConfig_Click;
                }
            }
        }
        [AccessedThroughProperty("btnExit")]
        private Button _btnExit;
        internal virtual Button btnExit
        {
            get
            {
                return _btnExit;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_btnExit != null)
                {
                    _btnExit.Click -= btnExit_Click;
                }

                _btnExit = value;
                if (_btnExit != null)
                {
                    _btnExit.Click += btnExit_Click;
                }
            }
        }
        // Form1 overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        // Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            System.Windows.Forms.Application.Run(new Form1());
        }

        public Form1()
        {
            // Load fires when the form is first shown, after InitializeComponent has created
            // txtStatus, so the handler can write to it.
            Load += Form1_Load;

            //This call is required by the Windows Form Designer.
            InitializeComponent();

            //Add any initialization after the InitializeComponent() call
        }

        // Required by the Windows Form Designer
        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
            lblTitle = new Label();
            btnConfig = new Button();
            btnExit = new Button();
            txtStatus = new TextBox();
            this.SuspendLayout();
            //lblTitle
            //
            lblTitle.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblTitle.ForeColor = SystemColors.Desktop;
            lblTitle.Location = new Point(8, 8);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(290, 40);
            lblTitle.TabIndex = 7;
            lblTitle.Text = "This will modify Campus branded versions of Netscape for use with the University's new email system. ";
            //btnConfig
            //
            btnConfig.Location = new Point(38, 160);
            btnConfig.Name = "btnConfig";
            btnConfig.Size = new Size(88, 32);
            btnConfig.TabIndex = 6;
            btnConfig.Text = "&Configure";
            //btnExit
            //
            btnExit.DialogResult = DialogResult.Cancel;
            btnExit.Location = new Point(158, 160);
            btnExit.Name = "btnExit";
            btnExit.Size = new Size(88, 32);
            btnExit.TabIndex = 5;
            btnExit.Text = "E&xit";
            //txtStatus
            //
            txtStatus.Location = new Point(14, 56);
            txtStatus.Multiline = true;
            txtStatus.Name = "txtStatus";
            txtStatus.ReadOnly = true;
            txtStatus.ScrollBars = ScrollBars.Vertical;
            txtStatus.Size = new Size(266, 80);
            txtStatus.TabIndex = 4;
            txtStatus.TabStop = false;
            txtStatus.Text = "";

            //
            //Form1
            //
            AutoScaleBaseSize = new Size(5, 13);
            CancelButton = btnExit;
            ClientSize = new Size(296, 206);
            this.Controls.Add(lblTitle);
            this.Controls.Add(btnConfig);
            this.Controls.Add(btnExit);
            this.Controls.Add(txtStatus);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Netscape 4.7 Patch";
            this.ResumeLayout(false);
        }

        private void Form1_Load(object sender, System.EventArgs e)
        {
            txtStatus.Text = "You must have all instances of Netscape closed prior to starting this update.  After closing all instances, click 'Configure' to begin...";
        }

        private void btnConfig_Click(object sender, System.EventArgs e)
        {
            //prefs.js modifications

            txtStatus.Text = "Modifying prefs.js file to Campus email requirements...\r\n";
            try
            {
                var files = new ArrayList();
                // Reads the staged preferences once; the same text is appended to every prefs.js
                // found.
                var objReader = new StreamReader("c:\\temp\\netscapefix\\newprefs.js");
                string newdata = objReader.ReadToEnd();
                objReader.Close();
                // If the Netscape folder is missing, Directory.GetFiles throws
                // DirectoryNotFoundException, which lands in the catch below. The same happens if
                // newprefs.js is missing.
                FindFiles(files, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\Netscape", "prefs.js", true);
                foreach (string file in files)
                {
                    txtStatus.AppendText(file + "\r\n");
                    // The true argument opens the file in append mode, so existing preferences
                    // stay and the new lines go at the end. Running the step twice appends them
                    // twice.
                    StreamWriter objStreamWriter = new StreamWriter(file, true);
                    objStreamWriter.WriteLine(newdata);
                    objStreamWriter.Close();
                }
            }
            catch (Exception)
            {
                // This same message appears whatever the exception was. Files already appended
                // before a failure keep their new lines.
                txtStatus.AppendText("No prefs.js files found, moving on to next step...\r\n");
            }

            //Replace problem DNS entries in prefs.js files

            txtStatus.AppendText("Replacing instances of 'copland.campus.example' with 'mail.campus.example'...\r\n");
            try
            {
                string filecontents;
                string ErrInfo = "";
                var files = new ArrayList();
                // Repeats the search, so this step sees the files just appended to in step one.
                FindFiles(files, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\Netscape", "prefs.js", true);
                foreach (string currentFile in files)
                {
                    txtStatus.AppendText(currentFile + "\r\n");
                    ErrInfo = "";
                    filecontents = GetFileContents(currentFile, ref ErrInfo);
                    // GetFileContents sets ErrInfo only when the read fails, so an empty string
                    // means filecontents holds the rewritten text.
                    if (ErrInfo == "")
                    {
                        // The old temp file is removed so SaveTextToFile starts from nothing. Only
                        // once the temp write has succeeded is the original deleted, because
                        // File.Copy without an overwrite flag throws if the target exists.
                        System.IO.File.Delete("c:\\temp\\netscapefix\\prefs.js");
                        bool boolsuccess = SaveTextToFile(filecontents, "c:\\temp\\netscapefix\\prefs.js", ErrInfo);
                        if (boolsuccess)
                        {
                            System.IO.File.Delete(currentFile);
                            System.IO.File.Copy("c:\\temp\\netscapefix\\prefs.js", currentFile);
                            txtStatus.AppendText("File Saved!\r\n");
                        }
                    }
                }
            }
            catch (Exception)
            {
                txtStatus.AppendText("No instances of copland found, moving on to next step...\r\n");
            }


            //Replace configuration file 

            txtStatus.AppendText("Replacing configuration file with Campus customized version...\r\n");
            try
            {
                txtStatus.AppendText("Configuring Netscape...\r\n");
                // Both buttons are disabled here. Only Exit is re-enabled, on either path, so
                // Configure can run once per session.
                btnConfig.Enabled = false;
                btnExit.Enabled = false;
                var files = new ArrayList();
                string filename = null;
                FindFiles(files, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\Netscape", "netscape.cfg", true);
                foreach (string currentFile in files)
                {
                    txtStatus.AppendText(currentFile + "\r\n");
                    // The source is the same staged file on every pass; each found netscape.cfg is
                    // deleted and replaced with a copy of it. While the staged file is missing the
                    // found one stays, and the copy throws.
                    filename = "c:\\temp\\netscapefix\\netscape.cfg";
                    if (System.IO.File.Exists(filename))
                    {
                        System.IO.File.Delete(currentFile);
                    }
                    System.IO.File.Copy(filename, currentFile);
                }

                // If no netscape.cfg was found, filename is still null and File.Delete throws
                // ArgumentNullException. Control then goes to the catch, which reports that
                // configuration was not required.
                System.IO.File.Delete(filename);
                txtStatus.AppendText("Update complete!  You can exit this application now.\r\n");
                btnExit.Enabled = true;
            }
            catch (Exception)
            {
                txtStatus.AppendText("Configuration not required.  You can exit now.\r\n");
                btnExit.Enabled = true;
            }

        }
        private void btnExit_Click(object sender, System.EventArgs e)
        {
            // Ends the application through the Visual Basic runtime rather than by closing the
            // form.
            Microsoft.VisualBasic.CompilerServices.ProjectData.EndApp();
        }

        //Function for Finding Files
        public void FindFiles(ArrayList files, string dirname, string filespec, bool recursedirs)
        {
            // Adds matches in dirname first, then descends into each subdirectory depth-first,
            // adding to the caller's list. For example, Netscape\prefs.js is listed before
            // Netscape\Users\a\prefs.js. Any exception, such as a missing or inaccessible folder,
            // escapes to the caller and ends the whole search.
            foreach (string file in Directory.GetFiles(dirname, filespec))
            {
                files.Add(file);
            }

            if (recursedirs)
            {
                foreach (string directory in Directory.GetDirectories(dirname))
                {
                    FindFiles(files, directory, filespec, recursedirs);
                }
            }
        }

        //Function for reading prefs.js and replacing the old copland and strauss server names with mail
        public string GetFileContents(string FullPath, [Optional, DefaultParameterValue("")] ref string ErrInfo)
        {
            try
            {
                var objReader = new StreamReader(FullPath);
                string sContents = objReader.ReadToEnd();
                objReader.Close();
                // Strings.Replace swaps every occurrence with a case-sensitive compare by default.
                // "copland.campus.example" becomes "mail.campus.example", and "strauss" is
                // replaced the same way in the next line. Any other text containing these words
                // anywhere in the file changes too.
                string str = Strings.Replace(sContents, "copland", "mail");
                // Return the file’s text to the calling procedure
                return Strings.Replace(str, "strauss", "mail");
            }
            catch (Exception ex)
            {
                // On failure the message goes into the caller's ErrInfo and null is returned.
                // Callers test ErrInfo, not the return value.
                ErrInfo = ex.Message;
            }

            return null;
        }

        //Save Function for prefs.js files
        public bool SaveTextToFile(string strData, string FullPath, string ErrInfo = "")
        {
            // Stays false unless the write and close both finish. ErrInfo is passed by value, so
            // the caller learns of a failure only through this result.
            bool retVal = false;

            try
            {
                // Create an instance of StreamWriter to write text to a file.
                var sw = new StreamWriter(FullPath);
                // Write the data to the file and close it.
                sw.Write(strData);
                // Closing flushes the text to disk. This StreamWriter constructor replaces any
                // existing file at FullPath instead of appending.
                sw.Close();
                // Indicate success to the calling procedure
                retVal = true;
            }
            catch (Exception ex)
            {
                ErrInfo = ex.Message;
            }

            return retVal;
        }
    }

}
