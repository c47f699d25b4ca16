namespace TeltaVo.Controller
{
    /// <summary>
    /// Marks plugin settings whose failing check does not count as invalid settings.
    /// </summary>
    public interface InvalidSettingsIgnorable
    {
    }
}
