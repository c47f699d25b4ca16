namespace TeltaVo.Plugins.ExternalApp
{
    /// <summary>
    /// Base of plugins that start and arrange external applications.
    /// </summary>
    public abstract class ExternalApplicationPlugin
    {
    }
}
