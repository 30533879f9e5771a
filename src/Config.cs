/*
 * Holds the converter's settings and stores them as plain text. Save writes the source path,
 * target path and archive file name on the first three lines, then one selected directory per
 * line. Load reads them back in that order through the private constructor, or returns defaults
 * built from the current directory when no file exists.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ToTarGzConverter
{
    [Serializable]
    public class Config
    {
        public string InputPath { get; set; }
        public string OutputPath { get; set; }
        public string OutputName { get; set; }
        public List<string> InputDirectories { get; set; }

        /// <summary>
        /// MainWindow checks this full path, while Save and Load use the relative name "save",
        /// which resolves against the current directory too.
        /// </summary>
        public static readonly string saveFile = Directory.GetCurrentDirectory() + "\\save";

        public Config()
        {
            InputPath = Directory.GetCurrentDirectory();
            OutputPath = Directory.GetCurrentDirectory();
            // With a current directory of C:\app, the defaults are C:\app\Update.tar.gz plus the
            // directories C:\app\opt and C:\app\etc.
            OutputName = OutputPath + "\\Update.tar.gz";
            InputDirectories = new List<string>();
            InputDirectories.Add(OutputPath + "\\opt");
            InputDirectories.Add(OutputPath + "\\etc");
        }


        private Config(string ip, string op, string on, List<string> id)
        {
            InputPath = ip;
            OutputPath = op;
            OutputName = on;
            InputDirectories = id;
        }

        public void setDirsFromList(List<string> ls)
        {
            // Copies the entries rather than keeping ls, so a later clear of the caller's list
            // leaves these directories intact.
            InputDirectories.Clear();
            foreach (string el in ls)
            {
                InputDirectories.Add(el);
            }
        }
        public static void Save(Config c)
        {
            try
            {
                // Deleting first matters because every write below appends.
                File.Delete("save");
                File.AppendAllText("save", c.InputPath + "\n"
                                            + c.OutputPath + "\n"
                                            + c.OutputName + "\n");
                foreach (string el in c.InputDirectories)
                {
                    File.AppendAllText("save", el + "\n");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static Config Load()
        {

            try
            {
                if (File.Exists("save"))
                {
                    string[] lines = File.ReadAllLines("save");
                    // A save file with fewer than three lines makes these reads throw; with
                    // exactly three, the directory list is empty.
                    string ip = lines[0];
                    string op = lines[1];
                    string on = lines[2];
                    List<string> list = new List<string>();
                    for (int i = 3; i < lines.Length; i++)
                    {
                        list.Add(lines[i]);
                    }
                    return new Config(ip, op, on, list);
                }
                return new Config();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
