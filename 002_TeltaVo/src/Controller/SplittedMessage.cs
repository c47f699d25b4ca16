/*
 * Splits a string into text parts that each begin with a 13-character header: '@', a
 * four-character message id, then the part index and the highest index as four base64 characters
 * each. splitMessage and getPart build such parts. An instance reassembles one message through
 * addPart, which sizes its slot array from the highest index of the first part it receives and
 * stores each payload under its index. IsComplete turns true once every slot is filled, and
 * getCompleteMessage then joins the payloads in index order.
 */
using System;
using System.Linq;
using System.Text;

namespace TeltaVo.Controller
{
    public class SplittedMessage
    {
        private string[] parts;

        /// <summary>
        /// Appending "AA==" turns the four characters into eight, which decode to three bytes plus
        /// a zero fourth byte, read back in the byte order intToBase64 wrote them. For "AQAA" the
        /// bytes are 1, 0, 0, 0, giving 1.
        /// </summary>
        public static int base64ToInt(string value)
        {
            if (value.Length == 4)
            {
                value = value + "AA==";
            }
            byte[] parsed = Convert.FromBase64String(value);
            switch (parsed.Length)
            {
                case 1:
                    parsed = new byte[] { 0, 0, 0, parsed[0] };
                    break;
                case 2:
                    parsed = new byte[] { 0, 0, parsed[1], parsed[0] };
                    break;
                case 3:
                    parsed = new byte[] { 0, parsed[2], parsed[1], parsed[0] };
                    break;
            }
            return BitConverter.ToInt32(parsed, 0);
        }

        public static string intToBase64(int value)
        {
            // Four base64 characters hold only the first three of the four bytes BitConverter
            // produces; on a little-endian machine that covers 0 to 16777215, and 1 encodes as
            // "AQAA".
            return Convert.ToBase64String(BitConverter.GetBytes(value)).Substring(0, 4);
        }

        public static string getMessageId(string part)
        {
            // Thirteen header characters plus at least one payload character are required; a part
            // that does not start with '@' yields null rather than an exception.
            if (part.Length < 14)
            {
                throw new ArgumentException("part must at least consist of 14 chars (13 header + 1 payload)");
            }
            if (part[0] != '@')
            {
                return null;
            }
            return part.Substring(1, 4);
        }

        public static string getPartIndexString(string part)
        {
            return part.Substring(5, 4);
        }

        public static int getPartIndex(string part)
        {
            return base64ToInt(getPartIndexString(part));
        }

        public static string getHighestIndexString(string part)
        {
            return part.Substring(9, 4);
        }

        public static int getHighestIndex(string part)
        {
            return base64ToInt(getHighestIndexString(part));
        }

        public static string getPayload(string part)
        {
            return part.Substring(13);
        }

        //MPL = max part length
        public static string[] splitMessage(string messageId, string message, int MaxPartLength)
        {
            if (MaxPartLength < 17)
            {
                throw new ArgumentException("MaxPartLength have to be greater then 17 at least");
            }
            // For example, a 30-character message with MaxPartLength 20 carries 7 characters per
            // part, so 4 full parts plus a 2-character last part, with highest index 4. An empty
            // message yields no parts.
            int MaxMessageLength = MaxPartLength - 13;
            bool hasToFilUp = message.Length % MaxMessageLength > 0;
            string[] parts = new string[(message.Length / MaxMessageLength) + (hasToFilUp ? 1 : 0)];
            for (int i = 0; i < parts.Length; i++)
            {
                int pos = i * MaxMessageLength;
                string payload = null;
                if (i == (parts.Length - 1) && hasToFilUp)
                {
                    payload = message.Substring(pos);
                }
                else
                {
                    payload = message.Substring(pos, MaxPartLength - 13);
                }
                // Every part carries the same highest index, so a receiver can size its array from
                // whichever part arrives first.
                parts[i] = getPart(messageId, i, parts.Length - 1, payload);
            }
            return parts;
        }

        /**
         * Creates a part string of the given combination (does not check if it's a valid combination)
         */
        public static string getPart(string messageId, int index, int highestIndex, string payload)
        {
            // Receivers read the id as exactly four characters at offset 1, so an id of another
            // length shifts both index fields.
            string indexStr = intToBase64(index);
            string highestStr = intToBase64(highestIndex);
            return "@" + messageId + indexStr + highestStr + payload;
        }

        public string MessageId { get; private set; }

        public int PartCount { get; private set; }

        public int MaxPartLength { get; private set; }

        public bool IsComplete
        {
            get
            {
                if (parts == null)
                {
                    return false;
                }
                foreach (string part in parts)
                {
                    if (part == null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public SplittedMessage(int MaxPartLength, string messageId)
        {
            if (MaxPartLength < 17)
            {
                throw new ArgumentException("MaxPartLength have to be greater then 17 at least");
            }
            this.MaxPartLength = MaxPartLength;
            this.MessageId = messageId;
        }

        public void addPart(string part)
        {
            int index = getPartIndex(part);
            if (this.MessageId != getMessageId(part))
            {
                throw new ArgumentException("Given part doesn't belong to this messages");
            }
            // The first accepted part fixes the slot count as highest index plus one; int.MaxValue
            // is refused because the increment would overflow.
            if (parts == null)
            {
                int highest = getHighestIndex(part);
                if (highest < 0 || highest == int.MaxValue)
                {
                    throw new ArgumentException("Given part has an invalid highest index");
                }
                highest++;
                parts = new string[highest];
            }
            if (index < 0 || index >= parts.Length)
            {
                throw new ArgumentException("Given part has an invalid index");
            }

            // Only the payload is kept, and a repeated index overwrites the one stored before.
            parts[index] = getPayload(part);
        }

        /// <summary>
        /// Stores the string as given without stripping a header, and needs an earlier
        /// addPart(string) call to have created the slot array.
        /// </summary>
        public void addPart(int index, string part)
        {
            parts[index] = part;
        }

        public string getCompleteMessage()
        {
            if (!IsComplete)
            {
                return null;
            }
            // The capacity is only an estimate, and the builder grows past it if needed.
            StringBuilder str = new StringBuilder(MaxPartLength * parts.Length);
            foreach (string part in parts)
            {
                str.Append(part);
            }
            return str.ToString();
        }


    }
}
