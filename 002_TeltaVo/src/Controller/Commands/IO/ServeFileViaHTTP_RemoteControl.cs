namespace TeltaVo.Controller.Commands.IO
{
    using LansaRio;
    using Newtonsoft.Json.Linq;
    using TeltaVo.Plugins.UserInterfaces;
    using System;

    /// <summary>
    /// This command is used to make a remote http controll serve a local file to it's remote location.
    /// </summary>
    public class ServeFileViaHTTP_RemoteControl : ICommand
    {
        public string Name
        {
            get
            {
                return "ServeFileViaHTTP_RemoteControl";
            }
        }

        /// <summary>
        /// the url that the remote control will serve the file from
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// The path to the local file that should be uploaded to the remote
        /// </summary>
        public string Filepath { get; set; }

        /// <summary>
        /// The file name that will be the suggested filename by the remote control if it supports so
        /// </summary>
        public string Filename { get; set; }

        //Miliseconds for which the remotecontrol should wait for the file to be pulled. After timeout expired, async information will be send to remote.
        public int Timeout { get; set; }

        //Indicates if remote control should remove the file after serving, only works on still complete available files
        public bool RemoveAfterServe { get; set; }

        public ServeFileViaHTTP_RemoteControl(string url, string filepath, string filename = null, int timeout = 30000, bool removeFileAfterServe = false)
        {
            this.URL = url;
            this.Filename = filename;
            this.Filepath = filepath;
            this.Timeout = timeout;
            this.RemoveAfterServe = removeFileAfterServe;
        }

        /// <summary>
        /// Sends a command to the HTTP Remote Control (if available and running) to serve a local file after it was fetched via http from it's remote location.
        /// <exception cref="Exception">If the remote control plugin is not running</exception>
        /// </summary>
        public void execute()
        {
            HTTP_RemoteControll httpremoteControl = MainController.getInstance().interfaceManager.getRunningHTTP_Remotecontroll();

            if (httpremoteControl == null)
                throw new Exception("Can't serve file via HTTP remote control if control is not running. Activate it and try again.");


            JArray commandArray = new JArray();

            //add ICommand name
            commandArray.Add("AddProvider");

            //add the JSON parameters
            JObject paramObj = new JObject();
            // Backslashes are turned into forward slashes for the remote control.
            paramObj["file"] = Filepath.Replace("\\", "/");
            paramObj["filename"] = Filename;

            //extract the uri path from our url
            String extractedURI = new Uri(URL).PathAndQuery;

            paramObj["uriPath"] = extractedURI;
            paramObj["timeout"] = Timeout;
            paramObj["removeAfterServed"] = RemoveAfterServe;

            commandArray.Add(paramObj);

            //send it to the remote
            httpremoteControl.sendCommand(commandArray);
        }

    }
}
