/*
 * Two commands that attach an HTTP-serving stream destination to a StreamBuffer and log the
 * address it offers. StartProvideViaHttpFile always builds an HTTP_StreamProvider on the given
 * providing address. StartStreamConsumer picks an HTTP_Segment_Provider when segments are
 * possible, otherwise a default HTTP_StreamProvider. Both register the destination first, then
 * wait for its address and shorten it for the debug log.
 */
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Provider
{
    /// <summary>
    /// Starts an HTTP_Provider to serve the more or less whole stream via an URL
    /// </summary>
    public class StartProvideViaHttpFile : ICommand
    {
        public string Name
        {
            get { return "StartProvideViaHttpFile"; }
        }

        public StreamBuffer Streambuffer { get; set; }

        public string ProvidingAddress { get; set; }

        public StartProvideViaHttpFile()
        {

        }

        public StartProvideViaHttpFile(StreamBuffer sb, string providingAddress)
        {
            this.Streambuffer = sb;
            ProvidingAddress = providingAddress;
        }

        public void execute()
        {
            TeltaVo.Controller.StreamingPipeline.StreamDestination prov = new Plugins.StreamProvider.HTTP_StreamProvider(Streambuffer, 0, true,ProvidingAddress);
            Streambuffer.addStreamDestination(prov);

            // Runs after addStreamDestination, so the provider is already attached to the buffer
            // when its address is read.
            string startedOn = prov.waitTillReadyToConnect();
            // Only the log text is shortened. A 700-character address is logged as its first 650
            // characters followed by " ...".
            if (startedOn.Length > 650)
                startedOn = startedOn.Substring(0, 650) + " ...";

            MainController.writeDebug(this, " started " + prov.GetType().Name + " to download as file with adress: " + startedOn);
        }
    }

    /// <summary>
    /// Starts an HTTP_Segment_Provider in order to supply ChromeCast or other devices which can't handle the more normal stream supplying formats
    /// </summary>
    public class StartStreamConsumer : ICommand
    {
        public string Name
        {
            get { return "StartStreamConsumer"; }
        }

        public Controller.StreamBuffer Streambuffer { get; set; }

        public bool SupportsSegmentProvider { get; set; }

        public bool UseMPDProvider { get; set; }

        public StartStreamConsumer()
        {

        }

        public StartStreamConsumer(StreamBuffer sb, bool useMPDProvider, bool supportsSegmentProvider)
        {
            this.Streambuffer = sb;
            this.SupportsSegmentProvider = supportsSegmentProvider;
            this.UseMPDProvider = useMPDProvider;
        }

        public void execute()
        {
            TeltaVo.Controller.StreamingPipeline.StreamDestination prov = null;
            // Segment mode needs both the buffer's segment durations and the caller's support
            // flag. If either is missing, UseMPDProvider has no effect and a plain
            // HTTP_StreamProvider is used.
            if (Streambuffer.SegmentDurations != null && SupportsSegmentProvider)
            {
                prov = new Plugins.StreamConsumer.HTTP_Segment_Provider(Streambuffer, UseMPDProvider);
            }
            else
            {
                prov = new Plugins.StreamProvider.HTTP_StreamProvider(Streambuffer);
            }

            Streambuffer.addStreamDestination(prov);

            // Same order as in StartProvideViaHttpFile: the destination is added to the buffer
            // before its address is requested.
            string startedOn = prov.waitTillReadyToConnect();
            if (startedOn.Length > 650)
                startedOn = startedOn.Substring(0, 650) + " ...";

            MainController.writeDebug(this, " started " + prov.GetType().Name + " with adress: " + startedOn);
        }
    }
}
