using TeltaVo.Model;
using TeltaVo.Plugins.StreamerProvider;
using TeltaVo.Controller.StreamingPipeline;
using System;
using System.ComponentModel.Design;
using static System.Net.Mime.MediaTypeNames;

namespace TeltaVo.Plugins.StreamProvider
{
    public partial class MPD_StreamProvider : StreamSource, IDisposable
    {
        public partial class MPDFile : IEquatable<Object>
        {
        }
    }
}
