/*
 * Exception type thrown when MPD text or a path string cannot be parsed; it carries only a message
 * describing what was invalid.
 */
using TeltaVo.Model;
using TeltaVo.Plugins.StreamerProvider;
using System;
using LansaRio;
using TeltaVo.Controller.StreamingPipeline;

namespace TeltaVo.Plugins.StreamProvider
{
    public partial class MPD_StreamProvider
    {
        public partial class MPDFile
        {
            public class MPD_Parse_Exception : Exception
            {
                public MPD_Parse_Exception(string message)
                    : base(message)
                {
                }

            }
        }
    }
}
