/*
 * Command that stops providing for a playlist entry's stream job, for a single stream destination,
 * or for both when both properties are set; each constructor sets only one of them. It has no JSON
 * initialisation, so it can only be built in code.
 */
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Playlist
{
    public class StopProviding : ICommand
    {
        public PlaylistEntry Entry { get; set; }
        public StreamDestination Provider { get; set; }
        public StopProviding() { }
        public StopProviding(PlaylistEntry entry)
        {
            this.Entry = entry;
            this.Provider = null;
        }
        public StopProviding(StreamDestination provider)
        {
            this.Provider = provider;
            this.Entry = null;
        }

        public void execute()
        {
            if (this.Entry != null)
            {
                this.Entry.streamJob.stopProviding();
            }
            if (this.Provider != null)
            {
                this.Provider.stopProviding();

            }
        }

        public string Name
        {
            get
            {
                return "StopProviding";
            }
        }
    }
}
