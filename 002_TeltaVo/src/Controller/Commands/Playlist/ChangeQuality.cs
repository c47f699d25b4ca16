/*
 * Sets which stream quality a StreamInformation uses. The target quality is fixed at construction
 * or by JSON_Init, in one of three ways: given directly, found by a quality's ToString() text, or
 * worked out from a QualityType. execute applies it and falls back to the default from the
 * Youtube_DL plugin settings when none was found. On success Finished receives the applied
 * quality. On failure the exception goes to ErrorWhileChanging, the quality is dropped from the
 * available list and Finished receives null.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller.Commands.Playlist
{
    public class ChangeQuality : ICommand, JSON_Parsable, InformsWhenFinished
    {
        /// <summary>
        /// Describes which quality should be selected
        /// </summary>
        public enum QualityType
        {
            Default,
            Highest,
            Lowest, 
            HighestSoundOnly,
            HighestVideoOnly,
            LowestSoundOnly,
            LowestVideoOnly
        }

        /// <summary>
        /// Returns the default qualitys (resp. highest) from the given streaminformation
        /// </summary>
        /// <param name="si">StreamInformation</param>
        /// <returns>default of highest quality</returns>
        public static QualityEntry getQualityDefaultQuality(StreamInformation si)
        {
            // The default comes from StreamInformation.getDefaultQuality, fed with the available
            // qualities and the DefaultQuality preference of the Youtube_DL plugin settings. Those
            // settings are read no matter which resolver produced the stream.
            return StreamInformation.getDefaultQuality(si.AvailableQualities, (TeltaVo.Model.MainSettings.getCurrent().getPluginSettingsFor(typeof(TeltaVo.Plugins.URLResolver.Youtube_DL)) as TeltaVo.Plugins.URLResolver.Youtube_DLSettings).DefaultQuality);
        }

        #region ICommand-members

        /// <summary>
        /// Informs about the finishing of the executing command. Result-Object is the selected quality or null on error (use ErrorWhileChanging to find out what went wrong)
        /// </summary>
        public event EventHandler<Object> Finished;

        public string Name
        {
            get { return "ChangeQuality"; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The StreamInformation where the quality should be changed
        /// </summary>
        public StreamInformation Streaminformation { get; set; }

        /// <summary>
        /// The quality to use, if null default will be used
        /// </summary>
        public QualityEntry selectedQuality { get; set; }

        /// <summary>
        /// If this command was not successfully executed then this property points to the error
        /// </summary>
        public Exception ErrorWhileChanging { get; set; }
        

        #endregion

        #region Cons

        public ChangeQuality()
        {

        }

        public ChangeQuality(PlaylistEntry playlistEntry, QualityEntry qe)
            : this(playlistEntry.StreamInformation, qe)
        {

        }

        public ChangeQuality(PlaylistEntry playlistEntry, string qeName)
            : this(playlistEntry.StreamInformation, qeName)
        {

        }

        public ChangeQuality(PlaylistEntry playlistEntry, QualityType qType)
            : this(playlistEntry.StreamInformation, qType)
        {

        }

        public ChangeQuality(StreamInformation si, QualityEntry qe)
        {
            this.Streaminformation = si;
            this.selectedQuality = qe;
        }

        /// <summary>
        /// Matches by each quality's ToString() text and stops at the first match. If nothing
        /// matches, selectedQuality stays null and execute later uses the default.
        /// </summary>
        public ChangeQuality(StreamInformation si, string qualityName)
        {
            this.Streaminformation = si;
            foreach (QualityEntry qe in this.Streaminformation.AvailableQualities)
            {
                if (qe.ToString() == qualityName)
                {
                    this.selectedQuality = qe;
                    break;
                }
                    
            }
        }

        /// <summary>
        /// Streaminformation must be assigned before getQualityFromType runs, because the lookup
        /// reads its available qualities.
        /// </summary>
        public ChangeQuality(StreamInformation si, QualityType qt)
        {
            this.Streaminformation = si;      
            this.selectedQuality = getQualityFromType(qt);
        }

        #endregion

        /// <summary>
        /// The code treats the last entry as highest and the first as lowest, so it relies on the
        /// list order. Highest and Lowest first filter through FilterQualityEntries. The SoundOnly
        /// and VideoOnly cases use the unfiltered list. Any case with no qualifying entry yields
        /// null.
        /// </summary>
        public QualityEntry getQualityFromType(QualityType qt)
        {
            switch (qt)
            {
                case QualityType.Highest:
                    return QualityEntry.FilterQualityEntries(Streaminformation.AvailableQualities,false,true,true,false,true).LastOrDefault();
                case QualityType.Lowest:
                    return QualityEntry.FilterQualityEntries(Streaminformation.AvailableQualities, false, true, true, false, true).FirstOrDefault();
                case QualityType.HighestSoundOnly:
                    return this.Streaminformation.AvailableQualities.Where(q => q.AudioOnly).LastOrDefault();
                case QualityType.LowestSoundOnly:
                    return this.Streaminformation.AvailableQualities.Where(q => q.AudioOnly).FirstOrDefault();
                case QualityType.HighestVideoOnly:
                    return this.Streaminformation.AvailableQualities.Where(q => q.VideoOnly).LastOrDefault();
                case QualityType.LowestVideoOnly:
                    return this.Streaminformation.AvailableQualities.Where(q => q.VideoOnly).FirstOrDefault();
                case QualityType.Default:
                    return getQualityDefaultQuality(this.Streaminformation);
            }

            return null;
        }

        #region ICommand-Members

        public void execute()
        {
            // A null selection is replaced by the plugin-settings default just before applying. It
            // can come from an unmatched name or from a type with no qualifying entry.
            if (selectedQuality == null)
                selectedQuality = getQualityDefaultQuality(this.Streaminformation);

            // result starts as the selection and is cleared if applying throws. Finished therefore
            // sees either the applied quality or null.
            QualityEntry result = selectedQuality;
            try{
                this.Streaminformation.setSelectedQuality(selectedQuality);
            }
            catch(Exception ex){
                ErrorWhileChanging = ex;
                // A quality that fails to apply is removed from the available list, so it cannot
                // be chosen again. Finished receives null in this case.
                Streaminformation.AvailableQualities.Remove(selectedQuality);
                result = null;
            }
            
            // Finished is raised on the calling thread after the attempt, whether it succeeded or
            // not.
            if (Finished != null)
                Finished(this, result);
        }

        #endregion


        #region JSON_Parsable-members

        /// <summary>
        /// Finds the entry by "index", then tries "qualityIndex", "qualityName" and "qualityType"
        /// in that order. Each step runs only if the previous one left no quality. Example: {index:
        /// 2, qualityType: "lowest"} skips the first two steps (qualityIndex reads as -1, no name
        /// given) and parses "lowest" to Lowest.
        /// </summary>
        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> param = parameter;

            int index =CommandFactory_JSON.getPropertyValue(param, "index", -1, false);
            // The value read is used directly as the zero-based position in the current playlist's
            // Entries.
            this.Streaminformation = MainController.getInstance().playlistController.CurrentPlaylist.Entries[index].StreamInformation;

            QualityEntry qe = null;
            int wantedIndex = CommandFactory_JSON.getPropertyValue(param,"qualityIndex", -1, false);
            // qualityIndex counts over the whole AvailableQualities list, audio-only and
            // video-only entries included.
            if (wantedIndex > -1)
                qe = this.Streaminformation.AvailableQualities[wantedIndex];

            if (qe == null)
            {
                string wantedName = CommandFactory_JSON.getPropertyValue<string>(param, "qualityName", null, false);
                if (!string.IsNullOrWhiteSpace(wantedName))
                {
                    foreach (QualityEntry qee in Streaminformation.AvailableQualities)
                    {
                        if (qee.ToString() == wantedName)
                        {
                            qe = qee;
                            break;
                        }
                    }
                }
            }

            if (qe == null)
            {
                string qualityType = CommandFactory_JSON.getPropertyValue<string>(param, "qualityType", null, false);
                if (!string.IsNullOrWhiteSpace(qualityType))
                {
                    try
                    {
                        // Parsing ignores case, and a numeric string such as "1" also parses (to
                        // Highest). An unknown name throws ArgumentException, which is swallowed
                        // so the fallback below applies.
                        QualityType selType = (QualityType)Enum.Parse(typeof(QualityType), qualityType, true);
                        qe = getQualityFromType(selType);
                    }
                    catch (ArgumentException)
                    { }
                }
            }

            //Finally use default quality
            if (qe == null)
            {
                // This last resort is StreamInformation.DefaultQuality, not the plugin-settings
                // default that execute and QualityType.Default use.
                qe = Streaminformation.DefaultQuality;
            }

            this.selectedQuality = qe;
        }

        /// <summary>
        /// Describes the parameters JSON_Init reads; only index is marked required.
        /// </summary>
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Changes the selected quality of the selected playlistentry, if none of the optional parameters are given, the default quality is set",
                new JSONCommand_Contract.Property("index", "int", "Zerobased index of the playlistentry",true),
                new JSONCommand_Contract.Property("qualityIndex","int","Zerobased index of the quality entry (this includes ALL qualities)",false),
                new JSONCommand_Contract.Property("qualityName","string","Name of the quality entry",false),
                new JSONCommand_Contract.Property("qualityType","string","Quality type, can be one of: Default,Highest,Lowest,HighestSoundOnly,HighestVideoOnly,LowestSoundOnly,LowestVideoOnly",false)
                );
        }
        #endregion
    }
}
