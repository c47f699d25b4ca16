/*
 * Cancels a conversion through the main controller's converter manager, either for one playlist
 * entry or for a converter plugin. Entry takes priority: the plugin overload is used only when
 * Entry is null, as after the plugin constructor.
 */
using TeltaVo.Model;
using System;

namespace TeltaVo.Controller.Commands.Convert {
    public class CancelConversion : ICommand {
        public String Name {
            get {
                return "CancelConversion";
            }
        }

        public PlaylistEntry Entry { get; set; }
        public ConverterPlugin Converter { get; private set; }

        public CancelConversion(ConverterPlugin cp) {
            this.Converter = cp;
        }
        public CancelConversion(PlaylistEntry entry) {
            this.Entry = entry;
        }

        public void execute() {
            if(Entry == null) {
                MainController.getInstance().converterManager.cancelConversion(Converter);
                return;
            }
            MainController.getInstance().converterManager.cancelConversion(Entry);
        }
    }
}
