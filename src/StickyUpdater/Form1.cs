using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace StickyUpdater
{
    public class Form1 : Form
    {
        WebClient m_WebClient;
        private string savePath, url, version;
        private ProgressBar progressBar1;
        private Label label1;
        private string[] programPaths = new string[]
        {
            Path.GetTempPath() + "7zr.exe",
            Path.GetTempPath() + "package.7z",
            Path.GetTempPath() + "1145141919810" + RandomStringGenerator.Generate(15)
        };
        private string verInfo = Environment.GetEnvironmentVariable("VERINFO_URL") ?? @"https://updates.example/SMB_UpdateProject/main/version.txt";
        private string extractor = Environment.GetEnvironmentVariable("EXTRACTOR_URL") ?? @"https://github.com/uup-dump/containment-zone/raw/5134346710639ff202895b217e6fe0d055c23f0a/7zr.exe";
        private string extractorMD5 = Environment.GetEnvironmentVariable("EXTRACTOR_MD5") ?? "8693D7EA0B258EDF72C6EF7CFF1E46FB";
        private string package64MD5 = Environment.GetEnvironmentVariable("PACKAGE_MD5") ?? "F87C1FB157DEDAB3CBE2CF749AC7185E";
        private string package32MD5 = Environment.GetEnvironmentVariable("PACKAGE_MD5") ?? "3776550519F57529DC1AA2F75001376F";
        private IContainer components = null;

        public Form1()
        {
            savePath = Application.StartupPath;
            InitializeComponent(); 
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            DownloadFile(verInfo, programPaths[2]);
        }

        private void RealLoad()
        {
            if (File.Exists(programPaths[0]))
            {
                if (KeyGenerator.GetMD5Checksum(programPaths[0]) != extractorMD5)
                {
                    DownloadFile(extractor, programPaths[0]);
                }
                else Completed();
            }
            else
                DownloadFile(extractor, programPaths[0]);
        }

        private void DownloadFile(string URL, string fileName)
        {
            m_WebClient = new WebClient();
            m_WebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressChanged);
            m_WebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted);
            Uri URL1 = new Uri(URL);
            m_WebClient.DownloadFileAsync(URL1, fileName);
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            int ProgressPercentage = e.ProgressPercentage;
            label1.Text = $"{(e.BytesReceived / 1024d / 1024d).ToString("0.00")} MB / {(e.TotalBytesToReceive / 1024d / 1024d).ToString("0.00")} MB";
            progressBar1.Value = ProgressPercentage;
        }

        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Completed();
        }

        private void Completed()
        {
            string[] allLines = File.ReadAllLines(programPaths[2]);
            try
            {
                version = allLines[0];
            }
            catch
            {
                MessageBox.Show("You are not online. Please try again later or run Windows Network Troubleshooting.", "Error while getting downloading list");
                Application.Exit();
                return;
            }
            if (!Environment.Is64BitOperatingSystem)
                url = allLines[1];
            else
                url = allLines[2];
            if (!File.Exists(programPaths[0]))
            {
                if (allLines.Length < 1)
                {
                    MessageBox.Show("You are not online. Please try again later or run Windows Network Troubleshooting.\nDon't contact the updater developer because he met the same error and don't know what to do either.", "Error while getting downloading list");
                    Application.Exit();
                }
                else
                    RealLoad();
            }
            else
            {
                RegistryKey versionData = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Solvito\Stick Man's Basics in Easy and Exciting Math Game!", true);
                if (versionData != null)
                {
                    if ((string)versionData.GetValue("CurrentVersion") == allLines[0])
                    {
                        MessageBox.Show("Your game is up to date!\n(Restarting the program will restart the update process)");
                        versionData.DeleteValue("CurrentVersion");
                        versionData.Close();
                        Application.Exit();
                        return;
                    }
                    else
                        versionData.Close();
                }
                if (File.Exists(programPaths[1]))
                {
                    if (Environment.Is64BitOperatingSystem)
                    {
                        if (KeyGenerator.GetMD5Checksum(programPaths[1]) != package64MD5)
                        {
                            DownloadFile(url, programPaths[1]);
                            return;
                        }
                    }
                    else
                    {
                        if (KeyGenerator.GetMD5Checksum(programPaths[1]) != package32MD5)
                        {
                            DownloadFile(url, programPaths[1]);
                            return;
                        }
                    }
                }
                else
                {
                    DownloadFile(url, programPaths[1]);
                    return;
                }
                if (KeyGenerator.GetMD5Checksum(programPaths[0]) != extractorMD5)
                {
                    DownloadFile(extractor, programPaths[0]);
                    return;
                }
                label1.Text = "Download completed, extracting...";

                string[] files = Directory.GetFiles(savePath);


                foreach (var file in files)
                    if (file != Path.Combine(savePath, "StickyUpdater.exe"))
                        File.Delete(file);

                DirectoryInfo directory = new DirectoryInfo(savePath);

                foreach (var dir in directory.GetDirectories())
                {
                    foreach (var subFile in dir.GetFiles())
                    {
                        subFile.Delete();
                    }
                    dir.Delete(true);
                }

                Process new_prog = new Process();
                new_prog.StartInfo.FileName = programPaths[0];
                new_prog.StartInfo.Arguments = $"x \"{programPaths[1]}\" -y \"-o{savePath}\"";
                new_prog.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                try
                {
                    new_prog.Start();
                }
                catch
                {
                    MessageBox.Show("You are not online. Please try again later or run Windows Network Troubleshooting.\nIf this error persists, please contact the updater developer.", "Error while trying to run extractor");
                    Application.Exit();
                    return;
                }

                new_prog.WaitForExit();
                if (new_prog != null)
                {
                    new_prog.Close();
                    new_prog.Dispose();
                    new_prog = null;
                }


                new_prog = new Process();
                new_prog.StartInfo.FileName = savePath + "/STICKMAN.exe";
                
                try
                {
                    new_prog.Start();
                }
                catch
                {
                    MessageBox.Show("Please do not close any window before this window closes.", "Failed to run executable");
                    Application.Exit();
                    return;
                }

                RegistryKey create_version = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Solvito\Stick Man's Basics in Easy and Exciting Math Game!");
                create_version.SetValue("CurrentVersion", version);
                create_version.Close();
                
                Application.Exit();
                return;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            progressBar1 = new ProgressBar();
            label1 = new Label();
            SuspendLayout();
            // 
            // progressBar1
            // 
            progressBar1.Location = new Point(13, 28);
            progressBar1.Margin = new Padding(3, 4, 3, 4);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(561, 19);
            progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(9, 62);
            label1.Name = "label1";
            label1.Size = new Size(80, 14);
            label1.TabIndex = 1;
            label1.Text = "Please wait...";
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(588, 101);
            Controls.Add(label1);
            Controls.Add(progressBar1);
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(3, 4, 3, 4);
            MaximumSize = new Size(604, 140);
            MinimumSize = new Size(604, 140);
            Name = "Form1";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Sticky Updater";
            Load += Form1_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
