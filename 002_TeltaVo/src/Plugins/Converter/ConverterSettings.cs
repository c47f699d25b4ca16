/*
 * Describes one ffmpeg-style conversion profile: display name, input and output paths, codecs,
 * audio bitrate, input and output resolutions and copy/use flags, plus a lazily built preset list
 * that is shared by all callers. A profile is usually taken from the presets or a getCopy of one,
 * then mergeInputInfo fills the gaps from the selected stream quality without overwriting values
 * the preset already set. getFinalParameter is independent of any instance: it turns a user's
 * custom parameter string into a full argument string by adding the input paths either as -i
 * options or in place of the $...$ placeholders. getDescription renders a readable summary, and
 * copying and equality both go through JSON_Helper, so the [JsonIgnore] properties are recomputed
 * from the stored ones rather than carried over.
 */
using LansaRio.Serialization;
using Newtonsoft.Json;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.Converter
{
    public class ConverterSettings : IEquatable<ConverterSettings>
    {
        /// <summary>
        /// Placeholder tokens that getFinalParameter searches for in a custom parameter string and
        /// replaces with the audio, video or combined input path.
        /// </summary>
        public const String AUDIOINPUT_FILE_CONSTANT_NAME = "$AUDIO_INPUT$";
        public const String VIDEOINPUT_FILE_CONSTANT_NAME = "$VIDEO_INPUT$";
        public const String INPUTS_FILE_CONSTANT_NAME = "$INPUT$";

        /// <summary>
        /// Builds the preset list on the first call and afterwards returns that same List instance,
        /// so changes a caller makes to a preset or to the list are seen by every later caller;
        /// getCopy gives an independent profile.
        /// </summary>
        public static List<ConverterSettings> getDefaultSettings()
        {
            if (defaultSettings != null) return defaultSettings;

            // The first entry is the cached merge preset itself. The standard presets fix only the
            // output height and set ResolutionX_Output to -1, while the high quality ones put
            // everything into CustomParameters, where ffmpeg's scale=-1:H keeps the aspect ratio
            // for height H and -crf 18 sets the quality level.
            defaultSettings = new List<ConverterSettings>()
            {
                ConverterSettings.MergeSettings(),
                new ConverterSettings()
                {
                    Name = "4K 2160p (.mp4)",
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp4",
                    A_OutputCodec = "aac",
                    V_OutputCodec = @"h264",
                    ResolutionY_Output = 2160,
                    ResolutionX_Output = -1,
                    UseAudio = true,
                    UseVideo = true
                },
                new ConverterSettings()
                {
                    Name = "4K 2160p high quality (.mp4)",
                    CustomParameters = @" -vf scale=-1:2160 -c:v libx264 -crf 18 -acodec aac",
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp4",
                    A_OutputCodec = "mp4",
                    UseAudio = true,
                    UseVideo = true
                },
                new ConverterSettings()
                {
                    Name = "QHD 1440p (.mp4)",
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp4",
                    A_OutputCodec = "aac",
                    V_OutputCodec = @"h264",
                    ResolutionY_Output = 1440,
                    ResolutionX_Output = -1,
                    UseAudio = true,
                    UseVideo = true
                },
                new ConverterSettings()
                {
                    Name = "QHD 1440p high quality (.mp4)",
                    CustomParameters = @" -vf scale=-1:1440 -c:v libx264 -crf 18 -acodec aac",
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp4",
                    A_OutputCodec = "mp4",
                    UseAudio = true,
                    UseVideo = true
                },
                new ConverterSettings()
                {
                    Name = "FullHD 1080p (.mp4)",
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp4",
                    A_OutputCodec = "aac",
                    V_OutputCodec = @"h264",
                    ResolutionX_Output = -1,
                    ResolutionY_Output = 1080,
                    UseAudio = true,
                    UseVideo = true
                },
                new ConverterSettings()
                {
                    Name = "FullHD 1080p high quality (.mp4)",
                    CustomParameters = @" -vf scale=-1:1080 -c:v libx264 -crf 18 -acodec aac",
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp4",
                    A_OutputCodec = "mp4",
                    UseAudio = true,
                    UseVideo = true
                },
                new ConverterSettings()
                {
                    Name = "HD 720p (.mp4)",
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp4",
                    A_OutputCodec = "aac",
                    V_OutputCodec = @"h264",
                    ResolutionY_Output = 720,
                    ResolutionX_Output = -1,
                    UseAudio = true,
                    UseVideo = true
                },
                new ConverterSettings()
                {
                    Name = "HD 720p high quality (.mp4)",
                    CustomParameters = @" -vf scale=-1:720 -c:v libx264 -crf 18 -acodec aac",
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp4",
                    A_OutputCodec = "mp4",
                    UseAudio = true,
                    UseVideo = true
                },
                new ConverterSettings()
                {
                    Name = "Sound only 192 kb/s (.mp3)",
                    A_Bitrate = 192,
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp3",
                    A_OutputCodec = "mp3",
                    UseAudio = true,
                    UseVideo = false
                },
                new ConverterSettings()
                {
                    Name = "Sound only 256 kb/s (.mp3)",
                    A_Bitrate = 256,
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp3",
                    A_OutputCodec = "mp3",
                    UseAudio = true,
                    UseVideo = false
                },
                new ConverterSettings()
                {
                    Name = "Sound only 360 kb/s (.mp3)",
                    A_Bitrate = 360,
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "mp3",
                    A_OutputCodec = "mp3",
                    UseAudio = true,
                    UseVideo = false
                },
                new ConverterSettings()
                {
                    Name = "Sound only lossless (.flac)",
                    A_Bitrate = 0,
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "flac",
                    A_OutputCodec = "flac",
                    UseAudio = true,
                    UseVideo = false
                },
                new ConverterSettings()
                {
                    Name = "Sound only apple lossless (.m4a)",
                    A_Bitrate = 0,
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "m4a",
                    A_OutputCodec = "alac",
                    UseAudio = true,
                    UseVideo = false
                },
                new ConverterSettings()
                {
                    Name = "Sound only PCM (.wav)",
                    A_Bitrate = 0,
                    CopyAudio = false,
                    CopyVideo = false,
                    Extension = "wav",
                    A_OutputCodec = "pcm",
                    UseAudio = true,
                    UseVideo = false
                },
            };

            return defaultSettings;
        }

        public static ConverterSettings MergeSettings()
        {
            // The merge preset is a single shared object, so its OutputFile is cleared on every
            // call; otherwise an output path set by an earlier caller would carry over to the next
            // one.
            if (mergeSettings != null) {
                mergeSettings.OutputFile = null;
                return mergeSettings; }

            mergeSettings = new ConverterSettings()
            {
                Name = "Merge audio and video (.mkv)",
                CopyAudio = true,
                CopyVideo = true,
                Extension = "mkv",
                UseAudio = true,
                UseVideo = true
            };
            return mergeSettings;
        }

        /// <summary>
        /// Caches filled on the first call to getDefaultSettings or MergeSettings and reused for
        /// the rest of the process.
        /// </summary>
        static List<ConverterSettings> defaultSettings = null;
        static ConverterSettings mergeSettings = null;

        /// <summary>
        /// customParameter must not be null, because Contains is called on it. A leading " -y " is
        /// added unless the string already contains the standalone option -n. Example: custom "-c
        /// copy out.mkv", video "v.mp4", no audio, no placeholders gives " -y -i \"v.mp4\" -c copy
        /// out.mkv".
        /// </summary>
        public static string getFinalParameter(string customParameter, string videoInput, string output, string audioInput = null)
        {
            // $INPUT$ and $VIDEO_INPUT$ both stand for the video input; the audio placeholder is
            // tracked separately to choose among the four branches below.
            bool usesInputplaceholder = customParameter.Contains(VIDEOINPUT_FILE_CONSTANT_NAME) || customParameter.Contains(INPUTS_FILE_CONSTANT_NAME);
            bool usesAudioInputplaceholder = customParameter.Contains(AUDIOINPUT_FILE_CONSTANT_NAME);

            //Start
            string finalParameter = "";

            //Check Overwrite
            if (!customParameter.Contains(" -n ") && !customParameter.EndsWith(" -n")) finalParameter += " -y ";

            //Add inputs
            if (!usesInputplaceholder && !usesAudioInputplaceholder)
            {
                // No placeholders: the inputs are written as quoted -i options ahead of the custom
                // parameters, video first and audio second, so in ffmpeg stream maps input 0 is
                // video and input 1 is audio.
                finalParameter += "-i \"" + videoInput + "\"";
                if (!string.IsNullOrWhiteSpace(audioInput)) finalParameter += " -i \"" + audioInput + "\"";

                //Add custom params
                finalParameter += " " + customParameter;

                return finalParameter;
            }
            // Video placeholder only: a non-blank audio file still becomes an -i option, but it
            // goes ahead of the custom text, which then holds the video path in place of the
            // placeholder.
            if (!usesAudioInputplaceholder)
            {
                if (!string.IsNullOrWhiteSpace(audioInput)) finalParameter += " -i \"" + audioInput + "\"";

                string toUse = VIDEOINPUT_FILE_CONSTANT_NAME;
                // When both video tokens are present, only $INPUT$ is replaced and $VIDEO_INPUT$
                // stays in the text as written; the same choice is made in the two branches below.
                if (customParameter.Contains(INPUTS_FILE_CONSTANT_NAME)) toUse = INPUTS_FILE_CONSTANT_NAME;

                // The path is inserted as given, without quotes, so a custom string that uses a
                // placeholder must quote it itself if paths can contain spaces.
                finalParameter += " " + customParameter.Replace(toUse, videoInput);

                return finalParameter;
            }

            // Audio placeholder but no audio file: the token becomes the literal word anull, so
            // something like "-i $AUDIO_INPUT$" turns into "-i anull".
            if (string.IsNullOrWhiteSpace(audioInput))
            {
                string toUse = VIDEOINPUT_FILE_CONSTANT_NAME;
                if (customParameter.Contains(INPUTS_FILE_CONSTANT_NAME)) toUse = INPUTS_FILE_CONSTANT_NAME;

                finalParameter += " " + customParameter.Replace(toUse, videoInput);
                finalParameter = finalParameter.Replace(AUDIOINPUT_FILE_CONSTANT_NAME, "anull");

                return finalParameter;
            }

            // video and audio input
            string toUseRep = VIDEOINPUT_FILE_CONSTANT_NAME;
            if (customParameter.Contains(INPUTS_FILE_CONSTANT_NAME)) toUseRep = INPUTS_FILE_CONSTANT_NAME;

            finalParameter += " " + customParameter.Replace(toUseRep, videoInput);
            // Both placeholders and an audio file: the audio path is put in place of $AUDIO_INPUT$
            // after the video replacement, across the whole string built so far.
            finalParameter = finalParameter.Replace(AUDIOINPUT_FILE_CONSTANT_NAME, audioInput);

            return finalParameter;
        }

        public String Name { get; set; }
        public String Extension { get; set; }
        public string ConverterName { get; set; }

        public string InputFile { get; set; }
        public string OutputFile { get; set; }
        [JsonIgnore]
        public bool ProvideOutputViaHTTP {
            get
            {
                if (String.IsNullOrWhiteSpace(OutputFile)) return false;
                return OutputFile.ToLower().StartsWith("http://");
            }
        }
        String customParameter;
        public string CustomParameters {
            get { return customParameter; }
            // Null, empty and whitespace-only values are all stored as null, and getDescription
            // depends on this null check to decide whether custom parameters take over.
            set { if (!String.IsNullOrWhiteSpace(value)) customParameter = value; else customParameter = null; }
        }
        public bool OverwriteOldFile { get; set; }

        public string InputFile_Audio { get; set; }
        [JsonIgnore]
        public bool UsesSeperatedAudioFile { get {
                // Returns false when InputFile_Audio is empty and true when it is set.
                if (String.IsNullOrEmpty(InputFile_Audio)) return false;
                return true;
            } }
        public bool KeepResolution { get; set; }
        public bool CopyVideo { get; set; }
        public bool CopyAudio { get; set; }
        public bool UseVideo { get; set; }
        public bool UseAudio { get; set; }
        
        public string A_OutputCodec { get; set; } 
        public int A_Bitrate { get; set; }
        public string V_OutputCodec { get; set; } 

        public string A_InputCodec { get; set; } 
        public string V_InputCodec { get; set; } 
        public int ResolutionX_Output { get; set; } 
        public int ResolutionY_Output { get; set; } 
        public int ResolutionX_Input { get; set; } 
        public int ResolutionY_Input { get; set; }

        [JsonIgnore]
        public bool RescalingNecessary { get {
                // KeepResolution always wins. Otherwise any difference counts: presets use -1 as
                // output width, so a 1920x1080 input with output -1x1080 reports true even though
                // the height matches.
                if (KeepResolution) return false;
                return ResolutionX_Output != ResolutionX_Input || ResolutionY_Output != ResolutionY_Input;
            } }

        public ConverterSettings()
        {
            // Only this constructor sets ConverterName; the StreamInformation constructor does not
            // chain here, so in that case ConverterName stays null.
            ConverterName = "FFMPEG Converter";
        }

        public ConverterSettings(StreamInformation si)
        {
            mergeInputInfo(si);
        }

        /// <summary>
        /// si and its SelectedQuality must be non-null. Input codecs and resolution are always
        /// overwritten, but output values are filled only where the profile left them unset, so
        /// preset choices survive.
        /// </summary>
        public void mergeInputInfo(StreamInformation si)
        {
            QualityEntry inf = si.SelectedQuality;

            if (inf.AudioOnly)
            {
                UseAudio = true;
                UseVideo = false;
            }
            // If a quality is marked both audio-only and video-only, this later check wins and the
            // profile ends up video-only.
            if (inf.VideoOnly)
            {
                UseAudio = false;
                UseVideo = true;
            }

            ResolutionX_Input = inf.Width;
            ResolutionY_Input = inf.Height;

            // The output resolution is filled with the input size only when no preset resolution
            // is set.
            if (ResolutionX_Output == 0 && ResolutionY_Output == 0)
            {
                ResolutionX_Output = inf.Width;
                ResolutionY_Output = inf.Height;
            }

            A_InputCodec = inf.AudioCodec;
            V_InputCodec = inf.VideoCodec;

            // An output codec is filled in only for a stream the profile uses, so an audio-only
            // preset never gets a video output codec from the source.
            if (String.IsNullOrEmpty(A_OutputCodec) && UseAudio)
                A_OutputCodec = inf.AudioCodec;
            if (String.IsNullOrEmpty(V_OutputCodec) && UseVideo)
                V_OutputCodec = inf.VideoCodec;

            // Zero or negative means auto; the lossless presets set 0 and so take the stream's
            // SoundRate here, for example 0 becomes 128 for a source reporting 128.
            if (A_Bitrate <= 0)
                A_Bitrate = inf.SoundRate;

            if (String.IsNullOrEmpty(Extension)) Extension = inf.Extension;
        }

        public String getDescription()
        {
            // When custom parameters are set, the summary is only the name plus those parameters,
            // because the fields below are not what drives that conversion.
            string description = Name;
            description += "\n\n";
            if (CustomParameters != null)
            {
                description += "Custom parameters:\n";
                description += CustomParameters;
                return description;
            }
            if (UseVideo)
            {
                description += "Video settings:\n";
                if (CopyVideo) description += "  copy video\n";
                else
                {
                    description += "  codec: " + V_OutputCodec;

                    // "keep" is shown only when both output sizes are negative; the 1080p preset
                    // shows "  resolution: -1x1080". The codec text has no line break before it,
                    // so both appear on one line.
                    if (this.ResolutionX_Output < 0 && ResolutionY_Output < 0) description += "  resolution: keep";
                    else description += "  resolution: " + ResolutionX_Output + "x" + ResolutionY_Output;
                    description += "\n";
                }
            }
            else description += "No video\n";

            description += "\n";
            if (UseAudio)
            {
                description += "Audio settings:\n";

                if (CopyAudio) description += "  copy audio";
                else
                {
                    description += "  codec: " + A_OutputCodec;
                    description += "\n";
                    // Example for the 192 kb/s preset: "  codec: mp3", then "  bitrate: 192 kb/s";
                    // 0 or less shows "auto".
                    description += "  bitrate: " + (A_Bitrate <= 0 ? "auto" : A_Bitrate + " kb/s");
                }
            }
            else description += "No audio\n";

            return description;
        }
        public override string ToString()
        {
            return this.Name;
        }

        public ConverterSettings getCopy()
        {
            // Copying goes through JSON, so only serialized properties are carried over and the
            // [JsonIgnore] ones are recomputed from them on the copy.
            return JSON_Helper.getJSONCopy(this);
        }

        public bool Equals(ConverterSettings other)
        {
            // Two profiles are equal when JSON_Helper finds their JSON forms equal, not when they
            // are the same object.
            return JSON_Helper.equalInJSON(this, other);
        }
    }
}
