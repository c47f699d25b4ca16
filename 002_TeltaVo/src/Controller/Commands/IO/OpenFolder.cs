namespace TeltaVo.Controller.Commands.IO
{
    using LansaRio;
    using TeltaVo.Controller;
    using System;
    using System.Diagnostics;

    public class OpenFolder : ICommand
    {
        /// <summary>
        /// An URI-Path that defines which folder should be opened. Usually contains the used delimeter at the end.
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// Optionally a file that should be highlighted in the folder
        /// </summary>
        public string SelectedFile { get; set; }

        public string Name
        {
            get
            {
                return "Open_Folder";
            }
        }


        public OpenFolder(string folderPath, string selectedFilePath = null)
        {
            this.Path = folderPath;
            this.SelectedFile = selectedFilePath;
        }

        /// <summary>
        /// Opens an folder in explorer
        /// </summary>
        public void execute()
        {
            if(LansaRio.Common.RunningOnLinux)
            {
                Process.Start("file://" + this.Path);
                Console.WriteLine("path to open: file://" + this.Path);
                return;
            }

            string p = "";

            // explorer's /select argument opens the parent folder with that file highlighted, so
            // Path is not used then.
            if (SelectedFile != null)
                p = "/select, \"" + SelectedFile + "\"";
            else
                p = Path;
            System.Diagnostics.Process.Start(@"explorer.exe", p);
        }

    }
}
