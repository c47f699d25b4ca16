/*
 * Splits a byte array into numbered parts of at most PartSize bytes, each carrying a ten-byte
 * header, and rebuilds the array from such parts on the receiving side. The first constructor
 * slices a complete array into Parts, and getPartWithHeader and getAllPartsWithHeader then prefix
 * each slice with the initial byte, message id, total size and part index. The second constructor
 * reads the id and total size from a received part and sizes Parts from them. AddPartWithHeader
 * then fills further slots until isComplete holds and CompleteMessage can join the payloads.
 */
using System;
using System.Linq;
using System.Text;

namespace TeltaVo.Controller
{
    public class SplittedByteMessage
    {
        public byte InitialByte {get; set; }

        public int HeaderSize { get { return 10; } }

        public byte MsgId { get; private set; }

        public byte[][] Parts { get; private set; }

        public int PartSize { get; private set; }

        /// <summary>
        /// Bytes of message data per part once the header is taken off; with the default part size
        /// of 1024 this is 1014.
        /// </summary>
        public int PayloadSize { get { return PartSize- HeaderSize; } }

        public int CompleteDataSize { get; private set; }

        /// <summary>
        /// Ceiling of CompleteDataSize over PayloadSize: 2500 bytes at 1014 per part gives 2 full
        /// parts plus a 472-byte remainder, so 3 parts. An empty message gives 0 parts.
        /// </summary>
        public int MessagePartsCount { get {
            int rest = CompleteDataSize % PayloadSize;
            int div = CompleteDataSize / PayloadSize;
            if (rest > 0)
                div += 1;
            return div;
        } }

        public byte[] CompleteMessage {
            get
            {
                if (!isComplete)
                    return null;
                byte[] returnBytes = new byte[CompleteDataSize];
                for (var i = 0; i < MessagePartsCount;i++){
                    byte[] fBytes = Parts[i];
                    if (fBytes == null)
                        return null;
                    // Part i starts at offset i * PayloadSize in the output, and only the last
                    // part may be shorter than PayloadSize.
                    Buffer.BlockCopy(fBytes, 0, returnBytes, i * PayloadSize, fBytes.Length);
                }
                return returnBytes;
            }
        }

        public bool isComplete
        {
            get
            {
                // Scans only the first MessagePartsCount slots; with zero parts the loop never
                // runs and the message counts as complete.
                for (var i = MessagePartsCount -1; i > -1; i--)
                {
                    if (Parts[i] == null)
                        return false;
                }
                return true;
            }
        }

        public SplittedByteMessage(byte[] completeMessage, byte initialByte, byte msgId, int maxPartSize = 1024)
        {
            this.MsgId = msgId;
            this.PartSize = maxPartSize;
            this.CompleteDataSize = completeMessage.Length;
            this.InitialByte = initialByte;

            this.Parts = new byte[this.MessagePartsCount][];

            for (var i = 0; i < this.MessagePartsCount; i++)
            {
                var length = this.PayloadSize;
                // The last part takes the remainder when the size is not a multiple of
                // PayloadSize, e.g. 472 bytes of 2500; otherwise it is full length like the
                // others.
                if (i >= (this.MessagePartsCount-1))
                {
                    if ((this.CompleteDataSize % this.PayloadSize) != 0)
                        length = this.CompleteDataSize % this.PayloadSize;
                }
                this.Parts[i] = completeMessage.Skip(i * this.PayloadSize).Take(length).ToArray();
            }
        }
        public SplittedByteMessage(int maxPartSize, byte[] firstpart, byte initialByte = 0)
        {
            // A part must leave room for at least one payload byte after the header.
            if (maxPartSize <= this.HeaderSize)
                throw new ArgumentException("Parts can not be shorter than the header infos.");
            if(firstpart == null || firstpart.Length < (2+4+4+1))
                throw new ArgumentException("Invalid firstpart of the message given.");
            this.MsgId = getPartId(firstpart);
            this.PartSize = maxPartSize;
            int completeSize = getCompleteMessageSize(firstpart);
            if (completeSize < 0)
                throw new ArgumentException("Invalid message size in firstpart of the message given.");
            this.CompleteDataSize = completeSize;
            this.InitialByte = initialByte;

            this.Parts = new byte[MessagePartsCount][];
            
            // The first part may carry any index; it is validated and stored the same way as every
            // later part.
            this.AddPartWithHeader(firstpart);
        }

        public static byte getPartId(byte[] part)
        {
            return part[1];
        }
        public static int getPartIndex(byte[] part)
        {
            return BitConverter.ToInt32(part, 5);
        }
        public static int getCompleteMessageSize(byte[] part)
        {
            return BitConverter.ToInt32(part, 2);
        }

        public bool AddPartWithHeader(byte[] dataPart)
        {
            if(dataPart.Length <= this.HeaderSize)
                throw new ArgumentException("Given data is too short!");
            if (this.MsgId != getPartId(dataPart))
                throw new ArgumentException("Given part has invalid message id!");
            var index = getPartIndex(dataPart);
            if (index < 0 || index >= this.Parts.Length)
                throw new ArgumentException("Given part has invalid part index!");
            // Computed in long so that index * PayloadSize cannot overflow int. For index 2 of a
            // 2500-byte message at 1014 per part, remaining is 472, so a longer payload is
            // rejected.
            long remaining = (long)this.CompleteDataSize - (long)index * this.PayloadSize;
            long maxLength = Math.Min((long)this.PayloadSize, remaining);
            if ((long)(dataPart.Length - this.HeaderSize) > maxLength)
                throw new ArgumentException("Given part is too long!");
            // A repeated index overwrites the payload stored earlier.
            this.Parts[index] = dataPart.Skip(this.HeaderSize).ToArray();
            return this.isComplete;
        }

        public byte[] getPartWithHeader(int partIndex)
        {
            byte[] back = this.Parts[partIndex];
            byte[] returnBytes = new byte[back.Length + this.HeaderSize];
            returnBytes[0] = this.InitialByte;
            returnBytes[1] = this.MsgId;
            
            // The size and index go in at the offsets the static getters read them from, and
            // BitConverter uses the machine's byte order on both the writing and the reading side.
            Buffer.BlockCopy(BitConverter.GetBytes(this.CompleteDataSize), 0, returnBytes, 2, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(partIndex), 0, returnBytes, 5, 4);
            Buffer.BlockCopy(back, 0, returnBytes, 0 + this.HeaderSize, back.Length);
            return returnBytes;
        }

        public byte[][] getAllPartsWithHeader()
        {
            // Parts come back in index order, each as a new array with its header.
            byte[][] returnList = new byte[MessagePartsCount][];
            for (var i = 0; i < MessagePartsCount; i++)
            {
                returnList[i] = getPartWithHeader(i);
            }
            return returnList;
        }
    }
}
