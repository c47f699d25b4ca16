/*
 * Settings record for the FFMPEG_Resolver plugin, passing that type and true to the PluginSettings
 * base constructor.
 */
using TeltaVo.Controller;
using System;
using TeltaVo.Model;
using HtmlAgilityPack;

namespace TeltaVo.Plugins.URLResolver
{
    [Serializable]
    public class FFMPEG_ResolverSettings : PluginSettings
    {
        public FFMPEG_ResolverSettings()
            : base(typeof(FFMPEG_Resolver), true)
        {

        }
    }
}
