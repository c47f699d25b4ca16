/*
 * Holds an immutable name and URL pair for a fetched link; two Links are equal when both name and
 * URL match, and a Link displays as its name.
 */
using System;

namespace TeltaVo.Model
{
    /// <summary>
    /// Link is the Streamrecordings equivalent to the RSS-Feed.Entry
    /// </summary>
    public class Link : IEquatable<Link>
    {
        public string Name { get; private set; }
        public string URL { get; private set; }

        public Link(string name, string url)
        {
            Name = name;
            URL = url;
        }

        public bool Equals(Link other)
        {
            return (Name == other.Name && URL == other.URL);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
