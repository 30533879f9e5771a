/*
 * Drives the converter's single window. The constructor writes default settings when no save file
 * exists, loads them into the text boxes, and lists each subdirectory of the source path as a
 * checkbox, ticked when the saved settings name it. setConfig copies the form back into the shared
 * config field, and both the save and start buttons call it first, so a missing path stops either
 * action. Starting packs every ticked directory, recursively, into a gzip-compressed tar, logging
 * the settings and each file to info.txt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using static System.IO.Directory;
using System.Xml.Serialization;
using System.Windows.Input;

namespace ToTarGzConverter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared by every handler: loaded once in the constructor and changed only by setConfig.
        /// </summary>
        Config config;

        List<string> UserInput = new List<string>();

        public MainWindow()
        {

            InitializeComponent();
            ResizeMode = ResizeMode.NoResize;
            pb_progress.IsIndeterminate = false;

            // Writes the defaults to a missing save file.
            if (!File.Exists(Config.saveFile))
            {
                Config.Save(new Config());
            }

            config = Config.Load();

            // Strips the folder and extension, so an OutputName of C:\out\Update.tar.gz with
            // OutputPath C:\out shows Update; setConfig rebuilds the same name from it.
            tb_fileName.Text = config.OutputName.Replace(config.OutputPath + "\\", "").Replace(".tar.gz", "");
            tb_inputPath.Text = config.InputPath;
            tb_ouputPath.Text = config.OutputPath;

            loadDirs();

        }

        /// <summary>
        /// Rebuilds the checkbox list from the current source path; a missing path gives an empty
        /// list.
        /// </summary>
        private void loadDirs()
        {
            StackPanel sp = new StackPanel();
            sp.Height = sv_Dirs.Height;
            sp.Width = sv_Dirs.Width;



            foreach (string p in Exists(tb_inputPath.Text) ? GetDirectories(tb_inputPath.Text) : new string[0])
            {
                CheckBox cb = new CheckBox();
                // The label keeps the leading backslash, so C:\src\opt shows as \opt, while the
                // tag keeps the full path that setConfig stores.
                cb.Content = p.Substring(p.LastIndexOf('\\'));
                cb.Tag = p;
                cb.IsChecked = false;
                cb.Width = sv_Dirs.Width;
                cb.Height = sv_Dirs.Height / 5d ;

                // The match is an exact, case-sensitive string comparison against the saved full
                // paths.
                if (config.InputDirectories.Contains(p))
                {
                    cb.IsChecked = true;
                }
                sp.Children.Add(cb);

            }
            sv_Dirs.Content = sp;
        }


        /// <summary>
        /// Copies the form into config and returns false when the source or target path is missing.
        /// </summary>
        private bool setConfig()
        {
            // Cleared even when the method fails, and on failure config is left untouched.
            UserInput.Clear();

            if (!Exists(tb_inputPath.Text) || !Exists(tb_ouputPath.Text))
            {
                return false;
            }
            else
            {

                // Relies on loadDirs having set the scroll viewer's content to a panel holding
                // only checkboxes.
                StackPanel container = sv_Dirs.Content as StackPanel;
                foreach (CheckBox cb in container.Children)
                {
                    if (cb.IsChecked.Value)
                    {
                        UserInput.Add(cb.Tag as string);
                    }
                }


                config.InputPath = tb_inputPath.Text;
                config.OutputPath = tb_ouputPath.Text;
                // For target C:\out and name Update this gives C:\out\Update.tar.gz.
                config.OutputName = config.OutputPath + "\\" + tb_fileName.Text + ".tar.gz";
                config.setDirsFromList(UserInput);

                return true;
            }
        }

        private bool IsValid(string s)
        {
            // Any listed character, digits included, makes the string invalid, so Update2 fails;
            // an empty string passes.
            foreach (char c in ":;+-1234567890\\=}][{)(/&%$§\"!<>.|@€^°#".ToCharArray())
            {
                if (s.Contains(c))
                {
                    return false;
                }
            }
            return true;
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btn_SaveConfig_Click(object sender, RoutedEventArgs e)
        {
            if (setConfig())
            {
                Config.Save(config);
            }
            else
            {
            }
        }


        private void tb_AddDir_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key.Equals(Key.Return)))
            {

            }
        }

        private void lb_directories_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void btn_startCompile_Click(object sender, RoutedEventArgs e)
        {
            // Logged before setConfig runs, so info.txt records the settings config held before
            // this click rather than the current form.
            File.AppendAllText("info.txt", "CONFIG: || " + config.OutputName + " \n\t|| " + config.InputPath + "  \n");
            foreach (string el in config.InputDirectories) { File.AppendAllText("info.txt", "\t|| " + el + "\n"); }

            // A missing source or target path ends the build without a message.
            if (!setConfig())
            {
                return;
            }

          
            try
            {
                // CreateTarGZ runs on this thread, so the bar is reset only after it returns; an
                // exception skips the reset and leaves it indeterminate.
                pb_progress.IsIndeterminate = true;

                CreateTarGZ(config.OutputName, config.InputDirectories.ToArray(), config.InputPath);

                pb_progress.IsIndeterminate = false;
            }
            catch (NotSupportedException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates a tar.gz file from the passed source directories
        /// </summary>
        /// <param name="tgzFilename"></param>
        /// <param name="sourceDirectories"></param>
        /// <param name="rootDirectory"></param>
        private void CreateTarGZ(string tgzFilename, string[] sourceDirectories, string rootDirectory)
        {

            Console.WriteLine("Converting File: " + string.Join(", ", sourceDirectories));

            // File.Create replaces any existing archive of that name.
            System.IO.Stream outStream = System.IO.File.Create(tgzFilename);
            System.IO.Stream gzoStream = new GZipOutputStream(outStream);


            TarArchive tarArchive = TarArchive.CreateOutputTarArchive(gzoStream);
            // The root is given forward slashes and one trailing slash is removed, so C:\src\
            // becomes C:/src.
            tarArchive.RootPath = rootDirectory.Replace('\\', '/');

            if (tarArchive.RootPath.EndsWith("/"))
                tarArchive.RootPath = tarArchive.RootPath.Remove(tarArchive.RootPath.Length - 1);

            foreach (string el in sourceDirectories)
            {
                AddDirectoryFilesToTar(tarArchive, el, true);
            }

            // Closing the archive writes the tar trailer and flushes the compressed data; an
            // exception earlier skips it.
            tarArchive.Close();
        }

        private void AddDirectoryFilesToTar(TarArchive tarArchive, string sourceDirectory, bool recurse)
        {
            File.AppendAllText("info.txt", "ADFTT: || " + sourceDirectory + " || \n");

            Console.WriteLine("Converting File: " + sourceDirectory);
            // Each directory gets its own entry, written without the library's recursion because
            // this method descends itself below.
            TarEntry tarEntry = TarEntry.CreateEntryFromFile(sourceDirectory);
            tarArchive.WriteEntry(tarEntry, false);

            // Write each file to the tar.
            string[] filenames = Directory.GetFiles(sourceDirectory);
            foreach (string filename in filenames)
            {
                File.AppendAllText("info.txt", "\t||" + filename.Replace('\\', '/') + "\n");

                tarEntry = TarEntry.CreateEntryFromFile(filename);
                tarArchive.WriteEntry(tarEntry, true);
            }

            // Order is depth first: a directory, its files, then each subdirectory in turn, e.g.
            // opt, opt/a.txt, opt/sub, opt/sub/b.txt.
            if (recurse)
            {
                string[] directories = Directory.GetDirectories(sourceDirectory);
                foreach (string directory in directories)
                    AddDirectoryFilesToTar(tarArchive, directory, recurse);
            }

        }

        private void btn_SelectInputPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fb = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = fb.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(fb.SelectedPath))
            {
                tb_inputPath.Text = fb.SelectedPath;
            }

            // Runs even when the dialog is cancelled, so ticks not yet stored into config revert
            // to its stored list.
            loadDirs();

        }

        private void btn_SelectOutPutpath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fb = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = fb.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(fb.SelectedPath))
            {
                // Changing the target leaves the checkbox list as it is, since only the source
                // path feeds it.
                tb_ouputPath.Text = fb.SelectedPath;
            }

        }

    }
}
