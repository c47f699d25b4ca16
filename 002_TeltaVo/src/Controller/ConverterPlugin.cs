using System;
using System.Linq;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Interface for converting a playlist entry into a more usable format
    /// </summary>
    public interface ConverterPlugin : Plugin
    {
        /// <summary>
        /// Events pass the converter itself as sender, so one handler can serve several instances.
        /// </summary>
        event ConverterPlugin_EventHandler ConversionStarted;
        event ConverterPlugin_EventHandler ConverterFinished;
        /// <summary>
        /// Carries the exception that stopped the conversion.
        /// </summary>
        event ConverterPlugin_EventHandler<Exception> ErrorOccured;
        /// <summary>
        /// Carries the new Progress value, which may be -1 when progress cannot be determined.
        /// </summary>
        event ConverterPlugin_EventHandler<int> ConverterProgressChanged;

        /// <summary>
        /// Identifier of this converter used for identifing multiple instances of this converter internally
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Name of the File which was created from the playlistentry stored in this converter
        /// Can be null, if entry wasn't converted
        /// </summary>
        string CreatedFile { get; }
        /// <summary>
        /// Indicated if something was converted and needs proper shutdown if the application will be closed
        /// <see cref="Started"/>
        /// </summary>
        bool Running { get; }

        /// <summary>
        /// Indicates if converting has started
        /// returns true if started and not canceled, can switch back to false if finished, finished indicates if everything is done
        /// <see cref="Running"/>
        /// </summary>
        bool Started { get; }

        /// <summary>
        /// indicates if converting has finished and can be shuteddown properly
        /// <see cref="Running"/>
        /// </summary>
        bool Finished { get; }

        /// <summary>
        /// Progress of converting (percentage), can be -1 if progress is undeterminable, fe. if the providing website gives no progress hints for the conversion progress
        /// </summary>
        int Progress { get; }

        /// <summary>
        /// Additional settings for converting, fe. for saving the file, field is not read until "convert" is called
        /// </summary>
        Plugins.Converter.ConverterSettings ConversionSettings { get; }

        /// <summary>
        /// Starts converting
        /// Takes a little time, to just estabish the connection, listen to ConverterStarted to know if conversion has really started
        /// </summary>
        /// <param name="entry"></param>
        void convert(Model.PlaylistEntry entry, Plugins.Converter.ConverterSettings settings, string convertId);

        /// <summary>
        /// Cancels the converting and eventually deletes the created file
        /// </summary>
        void cancel();
    }
    /// <summary>
    /// Event handler without a payload; the EventArgs argument carries no data.
    /// </summary>
    public delegate void ConverterPlugin_EventHandler(ConverterPlugin sender, EventArgs e);
    /// <summary>
    /// Typed variant used for error and progress events.
    /// </summary>
    public delegate void ConverterPlugin_EventHandler<T>(ConverterPlugin sender, T e);
}
