using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Model;

namespace TeltaVo.Plugins.StreamConsumer
{
   /// <summary>
   /// Writes stream segments into one file. startProviding blocks until the buffer has been written
   /// out or the writer is disposed, and a watchdog disposes it when nothing has arrived after two
   /// minutes.
   /// </summary>
   public class File_Writer : StreamDestination,IDisposable
   {
      public event Action<StreamDestination> Connected;

      public event Action<StreamDestination> Disconnected;

      public event Action<MediaSegment> MediaSegmentSended;

      /// <summary>
      /// Indicates whether the target file is open for writing
      /// </summary>
      public bool IsProviding => fileStream != null;

      /// <summary>
      /// The last received segment
      /// </summary>
      public MediaSegment LastReceivedSegment
      {
         get;
         private set;
      }

      /// <summary>
      /// Information about the segment to start with
      /// </summary>
      public MediaSegment StartSegmentInfo { get; set; }

      /// <summary>
      /// If true the user gets informed after successfully writing the file and provides a option to open the target folder
      /// </summary>
      public bool InformOnFinish { get; set; }

      public string Address => null;

      private ManualResetEvent WaitToFinish = new ManualResetEvent(false);

      private SortedSet<long> _writtenIndices = new SortedSet<long>();
      public List<long> _writtenSegments = new List<long>();
      private object _locker = new object();
      private ManualResetEventSlim _waitForFirstSegment = new ManualResetEventSlim(false);
      public bool DisconnectWhenNoConnectionLeft { get; set; }
      private bool _headdataWritten;

      private StreamBuffer streambuffer;
      public string FilePath { get; private set; }
      private FileStream fileStream;
      private bool _disposed;
      private long _writtenBytesDelta;
      /// <summary>
      /// 25 MiB. Batched writes flush only once more than this many bytes have gone out since the
      /// last batched flush.
      /// </summary>
      private const long BYTES_TILL_FLUSH = 25 * 1024 * 1024;

      public File_Writer(string filepath, StreamBuffer sb,long startSegmentIndex = 0,bool informOnFinish = true)
      {
         this.FilePath = filepath;
         this.streambuffer = sb;
         StartSegmentInfo = new MediaSegment(startSegmentIndex, null, 0);
         this.InformOnFinish = informOnFinish;
      }

      public string waitTillReadyToConnect()
      {
         return FilePath;
      }
      public void writeSegment(MediaSegment segment)
      {
         lock (_locker)
         {
            if (!IsProviding)
            {
               return;
            }

            // Segments before the chosen start index are never written, so the file always begins
            // at StartSegmentInfo.Index.
            if (segment.Index < StartSegmentInfo.Index)
            {
               //may be another unknown length stream or another sync mecha
               return;
            }

            // A duplicate index is dropped here. writeSegmentToFile checks again under the same
            // lock, so a concurrent writeCompleteStreamBuffer cannot write the segment twice.
            lock (_writtenIndices)
            {
               if (_writtenIndices.Contains(segment.Index))
                     return;
            }

            // Unknown-length streams are appended as they arrive, with the header written once
            // before the first segment.
            if (!streambuffer.KnownSize)
            {
               //no support for adaptive only for single streams
               if (streambuffer.HeaderInfo != null && !_headdataWritten)
               {
                  fileStream.Write(streambuffer.HeaderInfo, 0, streambuffer.HeaderInfo.Length);
                  _headdataWritten = true;
               }

               writeSegmentToFile(segment);
            }
            else
            {
               //support for adaptive streams
               //fixed size streams only need to be written when the buffer is complete
               //we could write it directly since we no prior segments will be added but that checks would be missing
               //and the check "its complete"  would more complex
               //since this case does not occur often its ok so see it this way
               if(streambuffer.Complete || !MainSettings.getCurrent().BufferingSettings.IgnoreForFixedLengthStreams)
                  writeCompleteStreamBuffer(streambuffer.Complete);
            }
         }
      }


      public void startProviding()
      {
         try
         {
            // FileMode.Create truncates any existing file at this path.
            fileStream = new FileStream(FilePath, System.IO.FileMode.Create);
         }
         catch(Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
         {
            MainController.getInstance().informUser(new Message("Error while downloading: ", ex.Message, Message.MessageType.Error));
            if(Disconnected!=null)
               Disconnected(this);
            return;
         }
            
      
        
         if(Connected!=null)
            Connected(this);

         // Watchdog: after two minutes with no written index and nothing buffered, the user is
         // told and the writer disposes itself. The check and the Dispose run under the
         // _writtenIndices lock.
         Task.Run(() =>
         {
            Thread.CurrentThread.IsBackground = true;
            if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Waiting if File_Writer will receive segments in time";
            Thread.Sleep(2 * 60 * 1000); // 2 minute delay generally indicate some error
            lock (_writtenIndices)
            {
               if (!_disposed && _writtenIndices.Count <= 0 && streambuffer.BufferedSemgnetCount <= 0)
               {
                  MainController.getInstance().informUser(
                     new Message("Error while saving stream", "No segment received in two minutes, canceling saving of file " + FilePath, Message.MessageType.Error));

                  if (Disconnected != null)
                     Disconnected(this);
                  Dispose();
               }
            }
         });
        
         // Blocks the caller until writeCompleteStreamBuffer or Dispose sets the event.
         WaitToFinish.WaitOne();
      }

      /// <summary>
      /// Writes all segments in the complete buffer file
      /// </summary>
      public void writeCompleteStreamBuffer()
      {
         writeCompleteStreamBuffer(true);
      }

      private void writeCompleteStreamBuffer(bool finish)
      {
         if(streambuffer.HeaderInfo!=null && !_headdataWritten)
         {
            fileStream.Write(streambuffer.HeaderInfo, 0, streambuffer.HeaderInfo.Length);
            _headdataWritten = true;
         }

         // Runs from the start index up to the count of complete segments. Indices already written
         // are skipped, and the loop stops at the first segment the buffer no longer holds, so the
         // file never has a gap in the middle.
         for (long i = StartSegmentInfo.Index; i < streambuffer.CompleteSegmentCount; i++)
         {
            lock (_writtenIndices)
            {
               if (_writtenIndices.Contains(i))
                  continue;
            }

            MediaSegment seg = streambuffer.getSegment(i, false);

            if (seg == null) // segment could have been removed if buffer is to small
               break;

            // Passes flushDirectly false so the write is batched; the single Flush after the loop
            // commits it.
            writeSegmentToFile(seg, false);
         }

         lock (_writtenIndices)
         {
            if (_disposed)
               return;
            fileStream.Flush();
            // A buffer that drops old segments never becomes complete; the file is finished once
            // every segment from the start index is written.
            finish = finish || _writtenIndices.Count >= streambuffer.CompleteSegmentCount - StartSegmentInfo.Index;
         }

         if (!finish)
            return;

         if (Disconnected != null)
            Disconnected(this);

         // Releases startProviding only after the data is flushed and Disconnected has been
         // raised.
         WaitToFinish.Set();

         if (InformOnFinish)
         {
            Message msg = new Message(
              "Download complete", "Saved stream to\n" + FilePath,
              Message.MessageType.Info, showTime: 20,
              options: new List<MessageOption>() {new MessageOption("openFolder",getOpenFolderCommand(),"Open containing folder" ) });

            MainController.getInstance().informUser(msg);
         }
      }

      private void writeSegmentToFile(MediaSegment segment, bool flushDirectly = true)
      {
         lock (_writtenIndices)
         {
            if (_writtenIndices.Contains(segment.Index))
               return;

            // Marks the index written before the data goes out. If the write throws, the segment
            // is still counted as written and is never retried.
            _writtenIndices.Add(segment.Index);
         }

         _writtenSegments.Add(segment.Index);

         //if we are closing in a multithreaded environment there could be writes after the filestream was disposed
         lock (_writtenIndices)
         {
            if (!_disposed)
               fileStream.Write(segment.Data, 0, segment.Data.Length);

            this._writtenBytesDelta += segment.Data.Length;
            if (flushDirectly && !_disposed)
            {
               // Flush(true) also pushes OS buffers to disk. This happens for every live segment, so
               // a partial file stays readable if the process dies.
               fileStream.Flush(true);
            }
            else if (!_disposed && _writtenBytesDelta > BYTES_TILL_FLUSH)
            {
               fileStream.Flush();
               _writtenBytesDelta = 0;
            }
         }

         LastReceivedSegment = segment;
         if (MediaSegmentSended != null)
            MediaSegmentSended(segment);
      }

      private OpenFolder getOpenFolderCommand()
      {
         string filepath = this.FilePath;
         return new OpenFolder(Path.GetDirectoryName(filepath), filepath);
      }

      public void stopProviding()
      {
         Dispose();
         if(Disconnected!=null)
            Disconnected(this);
      }
      #region IDisposable Support
  



      public void Dispose()
      {
         // Repeated calls are no-ops. _disposed is set before the stream is closed so that
         // concurrent writers skip their Write.
         lock (_writtenIndices)
         {
            if (_disposed)
               return;

            _disposed = true;
            WaitToFinish.Set();
     
            if (fileStream != null)
            {
               fileStream.Dispose();
               fileStream = null;
            }
         }
      }
      #endregion
      public override string ToString()
      {
         return "File_Writer " + FilePath;
      }
   }
}
