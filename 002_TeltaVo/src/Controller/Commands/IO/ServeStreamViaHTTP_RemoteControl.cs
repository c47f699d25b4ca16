namespace TeltaVo.Controller.Commands.IO
{
    using LansaRio;
    using Newtonsoft.Json.Linq;
    using TeltaVo.Model;
    using TeltaVo.Plugins.StreamConsumer;
    using TeltaVo.Plugins.UserInterfaces;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// This command is used to make a remote http controll serve a completely or still loading file from it's remote location / stream it.
    /// </summary>
    public class ServeStreamViaHTTP_RemoteControl : ICommand
    {

        public string Name
        {
            get
            {
                return "ServeStreamViaHTTP_RemoteControl";
            }
        }

        /// <summary>
        /// the url that the remote control will serve the file from (optional named pipe parameter will be added automatically to the query)
        /// </summary>
        public string URL { get; set; }

        //the url that the remote control will serve the file from in case of seperate audio stream
        public string URL_Audio { get; set; }

        //Miliseconds for which the remotecontrol should wait for the file to be pulled. After timeout expired, async information will be send to remote.
        public int Timeout { get; set; }

        //Indicates if remote control should remove the file after serving, only works on still complete available files
        public bool RemoveAfterServe { get; set; }

        public PlaylistEntry Entry { get; set; }

        /// <summary>
        /// RemoveAfterServe is never set here and is not sent by this command.
        /// </summary>
        public ServeStreamViaHTTP_RemoteControl(string url, PlaylistEntry entry, string url_audio = null, int timeout = 30000)
        {
            this.URL = url;
            this.Timeout = timeout;
            this.Entry = entry;
            this.URL_Audio = url_audio;
        }

        /// <summary>
        /// Sends a command to the HTTP Remote Control (if available and running) to serve the entry's stream through a named pipe.
        /// <exception cref="Exception"> If the remote control plugin is not running</exception>
        /// </summary>
        public void execute()
        {
            //Build name of the stream
            String filename = LansaRio.Common.getCleanFileName(this.Entry.FriendlyName) + "." + this.Entry.StreamInformation.SelectedQuality.Extension;

            //First create the named pipe that essentially connects stream of the entry with http remote control
            var streamjob = Entry.streamJob;
            // The pipe reads from the main buffer of the entry's stream job, so Entry.streamJob
            // must already exist.
            NamedPipe_Provider pipe = new NamedPipe_Provider(null, streamjob.MainStreamBuffer, 0, true);
            // The "pipe:" prefix is added after the null check.
            string pipeDesc = pipe.waitTillReadyToConnect();
            if(pipeDesc == null)
            {
                MainController.getInstance().informUser(new Model.Message("Error while serving stream", "Error while serving stream via remote control, namedpipe could not be created.", Model.Message.MessageType.Error));
                return;
            }
            pipeDesc = "pipe:" + pipeDesc;
            // The pipe becomes a consumer of the buffer only after it is ready to connect.
            streamjob.MainStreamBuffer.addStreamDestination(pipe, true);

            //Then send command to named pipe
            this.sendCommand(filename, pipeDesc, URL);

            //If availabe also create a pipe for audio stream and send command
            if (this.Entry.StreamInformation.SelectedQuality.SeperatedVideoAndAudio)
            {
                // The audio pipe is set up in the background after a 500 ms pause. Errors there,
                // such as a remote control that is not running, are not seen by the caller.
                Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(500);
                    NamedPipe_Provider pipe_audio = new NamedPipe_Provider(null, streamjob.AudioStreamBuffer, 0, true);
                    string pipeDesc_audio = pipe_audio.waitTillReadyToConnect();
                    if (pipeDesc_audio == null)
                        return;
                    pipeDesc_audio = "pipe:" + pipeDesc_audio;
                    String filename_audio = LansaRio.Common.getCleanFileName(this.Entry.FriendlyName) + "_audio." + this.Entry.StreamInformation.SelectedQuality.Extension_Audio;
                    streamjob.AudioStreamBuffer.addStreamDestination(pipe_audio, true);
                    this.sendCommand(filename_audio, pipeDesc_audio, URL_Audio);
                });   

            }



            
        }

        /// <summary>
        /// Sends a URI command to the remote control, which than will serve the it's content at the given location
        /// </summary>
        /// <param name="filename"> name of the file that will be given to registered HTTP remote control</param>
        /// <param name="pipename">Path of the local file to serve (actually in context of this command it means the name of the named pipe)</param>
        /// <param name="url">The url from which the file will be requested by the remote control</param>
        private void sendCommand(string filename, string pipename, String url)
        {
            HTTP_RemoteControll httpremoteControl = MainController.getInstance().interfaceManager.getRunningHTTP_Remotecontroll();

            if (httpremoteControl == null)
                throw new Exception("Can't serve file via HTTP remote control if control is not running. Activate it and try again.");


            JArray commandArray = new JArray();

            //add ICommand name
            commandArray.Add("AddProvider");

            //add the JSON parameters
            JObject paramObj = new JObject();
            paramObj["file"] = pipename;
            paramObj["filename"] = filename;
            // byteCount is sent only for buffers whose full size is known.
            var buffer = (url == URL_Audio && url != URL) ? Entry.streamJob.AudioStreamBuffer : Entry.streamJob.MainStreamBuffer;
            if(buffer.KnownSize)
                paramObj["byteCount"] = buffer.CompleteByteCount;
            //extract the uri path from our url
            String extractedURI = new Uri(url).PathAndQuery;

            paramObj["uriPath"] = extractedURI;
            paramObj["timeout"] = Timeout;

            commandArray.Add(paramObj);

            //send it to the remote
            httpremoteControl.sendCommand(commandArray);
        }

    }
}
