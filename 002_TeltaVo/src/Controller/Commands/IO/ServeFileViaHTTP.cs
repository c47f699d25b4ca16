namespace TeltaVo.Controller.Commands.IO
{
    using LansaRio.Net;
    using TeltaVo.Controller;
    using TeltaVo.Model;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// This command is used to let the central web server serve a local file at a given url.
    /// </summary>
    public class ServeFileViaHTTP : ICommand
    {
        /// <summary>
        /// Name of this command when called in JSON String.
        /// </summary>
        public string Name
        {
            get
            {
                return "ServeFileViaHTTP";
            }
        }

        /// <summary>
        /// the url that the web server will serve the files from
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// The path to the local file that should served. Use '/' as separater
        /// </summary>
        public string Filepath { get; set; }

        /// <summary>
        /// The file name that will be the suggested filename by the remote control if it supports so
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Millis that the webserver will wait for the file to be loaded from external application. Timeout is reseted if a request has been made.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// A Callback that will be triggered after command has been handled. May throw exceptions (e.g. timeout).    
        /// </summary>
        public Action<Exception, ServeFileViaHTTP> FinishingCallback { get; set; }


        public ServeFileViaHTTP(string url, string filepath, string filename = null, int timeout = 30000, Action<Exception, ServeFileViaHTTP> finishingCallback = null)
        {
            this.URL = url;
            this.Filename = filename;
            this.Filepath = filepath;
            this.Timeout = timeout;
            this.FinishingCallback = finishingCallback;
        }

        /// <summary>
        /// Triggers central http webserver to serve a document (download for client) at a given path when requested.
        /// 
        /// The webserver waits for the request and serves it, when it is served, the connection is closed again.
        /// </summary>
        public void execute()
        {
            // Returns at once; serving runs in the background on a pool thread.
            MainController.writeDebug(this, "serving file '" + Filepath + "' via " + URL);

            Task.Run(() =>
            {
                Exception caught = null;
                try
                {
                    Tools.serveFileViaHTTP(Filepath, URL, Filename, Timeout);
                }
                catch (Exception ex)
                {
                    // The user is told about the error here, and the same exception is also handed
                    // to the callback.
                    caught = ex;
                    if (ex is TimeoutException)
                    {
                        MainController.getInstance().informUser(new Message("Timeout while sending file", Filename + " could not be sent, maybe forgot to accept a popup?", Message.MessageType.Error));
                    }
                    else
                    {
                        MainController.getInstance().informUser(new Message("Error while sending file", "Following error occured while sending file to remote control: " + ex.Message, Message.MessageType.Error));
                    }
                }

                //trigger the callback
                if (FinishingCallback != null)
                {
                    FinishingCallback.Invoke(caught, this);
                }
            });
            
        }

    }
}
