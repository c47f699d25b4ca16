/*
 * Supplies a property grid drop-down of screen names: "default" first, then the friendly name of
 * every monitor, on top of plain string conversion.
 */
using Newtonsoft.Json;
using TeltaVo.View.Components;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LansaRio.Devices;
using System.Windows.Forms;
using LansaRio;

namespace TeltaVo.Plugins.Player
{
  /// <summary>
  /// simple type converter to represent a list of screden in the property grid
  /// </summary>
  public class ScreenDeviceConverter : StringConverter
  {
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      // Returning true makes the grid offer the list below, while typed text is still accepted.
      return true;
    }

    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      List<string> devicenames = new List<string>(new string[] { "default" });
      devicenames.AddRange(ScreenDevices.GetAllMonitorsFriendlyNames().ToArray());

      return new StandardValuesCollection(devicenames.ToArray());
    }
  }
}
