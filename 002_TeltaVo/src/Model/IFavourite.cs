using System;

namespace TeltaVo.Model
{
    /// <summary>
    /// Item that can be saved as a favourite under a name.
    /// </summary>
    public interface IFavourite
    {
        /// <summary>
        /// Name under which the favourite is shown and stored.
        /// </summary>
        String Name { get; set; }
    }
}
