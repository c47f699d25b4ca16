/*
 * Holds one chat message whose fields are set only through the constructor, and turns it into
 * either a JSON object (GetJson) or text built from a placeholder template. GetCustomFormat turns
 * the badge list into compact JSON and passes every other template field to the static
 * ExpandTemplateString, which substitutes placeholders by plain string replacement. ToString is
 * one fixed template sent down that same path. Channel id, emotes, the id and the action flag
 * appear only in the JSON, never in template output.
 */
using LansaRio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.Commands;
using System;
using System.Globalization;

namespace TeltaVo.Model {
    /// <summary>Represents a chat message</summary>
    public class ChatMessage {
        public String Id { get; private set; }
        public Boolean IsAction { get; private set; }
        public DateTime Datetime { get; private set; }
        public Double Offset { get; private set; }
        public String ChannelId { get; private set; }
        public String Content { get; private set; }
        public String Author_Id { get; private set; }
        public String Author_Name { get; private set; }
        public String Author_Displayname { get; private set; }
        /// <summary>
        /// Format:
        /// 	+ _id (string): badge id
        /// 	+ url (string): download url for the badge
        /// </summary>
        public JArray Badges { get; private set; }
        public String UserColor { get; private set; }
        /// <summary>
        /// Format:
        /// 	+ _id (string): emote id
        /// 	+ start (int): emote beginning pos
        /// 	+ end (int): emote end pos
        /// </summary>
        public JArray Emotes { get; private set; }

        /// <summary>
        /// The argument order differs from the property order: channelId comes third, between
        /// isAction and datetime, and color sits between badges and emotes, so positional callers
        /// must follow this list. Null badges or emotes are stored as given, because GetJson and
        /// GetCustomFormat handle null themselves.
        /// </summary>
        public ChatMessage(String id, Boolean isAction, String channelId, DateTime datetime, Double offset,
                           String content, String author_id, String author_name, String author_displayname,
                           JArray badges, String color, JArray emotes) {
            this.Id = id;
            this.IsAction = isAction;
            this.Datetime = datetime;
            this.Offset = offset;
            this.Content = content;
            this.Author_Displayname = author_displayname;
            this.Author_Name = author_name;
            this.Author_Id = author_id;
            this.Badges = badges;
            this.UserColor = color;
            this.Emotes = emotes;
            this.ChannelId = channelId;
        }

        /// <summary>
        /// Null Badges or Emotes become empty arrays, so readers of this object always find a JSON
        /// array under those keys. Datetime goes in as a JSON date value rather than as
        /// preformatted text.
        /// </summary>
        public JObject GetJson() {
            return new JObject() {
                { "_id", this.Id },
                { "isAction", this.IsAction },
                { "datetime", this.Datetime },
                { "offset", this.Offset },
                { "channel_id", this.ChannelId },
                { "content", this.Content },
                { "author_id", this.Author_Id },
                { "author_name", this.Author_Name },
                { "author_displayname", this.Author_Displayname },
                { "badges", this.Badges == null ? new JArray() : this.Badges },
                { "color", this.UserColor },
                { "emotes", this.Emotes == null ? new JArray() : this.Emotes }
            };
        }

        /// <summary>
        /// Badges map to three cases for {badges}: null gives an empty string, an empty array gives
        /// "[]", and anything else gives single-line JSON such as [{"_id":"a","url":"u"}].
        /// </summary>
        public String GetCustomFormat(String template) {
            String badges = "";
            if (this.Badges != null) {
                if (this.Badges.Count <= 0) {
                    badges = "[]";
                } else {
                    badges = this.Badges.ToString(Newtonsoft.Json.Formatting.None);
                }
            }
            return ChatMessage.ExpandTemplateString(template, this.UserColor, this.Author_Id, this.Author_Name, this.Author_Displayname, badges, this.Content, this.Datetime, this.Offset);
        }

        /// <summary>
        /// {offset},{color},{date},{time},{time24},{datetime},{datetime24},{datetime:yyyy},{content},{author_id},{author_name},{author_displayname},{badges}
        /// </summary>
        /// <param name="offset">Format example: (0h-8m) == -0.133333333333333</param>
        public static String ExpandTemplateString(String template, String color, String author_id, String author_name, String author_displayname, String badges, String content, DateTime dt, Double offset) {
            // A template without a brace cannot contain a placeholder, so it is returned untouched
            // and no date formatting is tried.
            if (!template.Contains("{")) {
                return template;
            }
            String returnThis = template;
            // The invariant culture fixes the decimal point, so an offset of -0.5 prints as "-0.5"
            // and never with a comma under another locale.
            returnThis = returnThis.Replace("{offset}", offset.ToString(CultureInfo.InvariantCulture));
            // String.Replace with a null replacement removes the token, so a null color leaves an
            // empty spot instead of throwing.
            returnThis = returnThis.Replace("{color}", color);
            try {
                // Every token includes its closing brace, so {date}, {datetime} and {datetime24}
                // cannot match inside one another and the replacement order does not matter.
                // Example at 14:05:09: {time} gives "02-05-09PM" and {time24} gives "14-05-09".
                returnThis = returnThis.Replace("{date}", dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                returnThis = returnThis.Replace("{time}", dt.ToString("hh-mm-sstt", CultureInfo.InvariantCulture));
                returnThis = returnThis.Replace("{time24}", dt.ToString("HH-mm-ss", CultureInfo.InvariantCulture));
                returnThis = returnThis.Replace("{datetime}", dt.ToString("yyyy-MM-dd hh-mm-sstt", CultureInfo.InvariantCulture));
                returnThis = returnThis.Replace("{datetime24}", dt.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture));
                Int32 index = returnThis.IndexOf("{datetime:");
                // Each pass takes the text between "{datetime:" and "}" as a custom .NET date
                // format, replaces every identical token with the formatted value, and rescans
                // until no token followed by a closing brace remains. Example: "{datetime:HH:mm}"
                // at 14:05 becomes "14:05".
                while (index >= 0 && returnThis.IndexOf("}", index) > index) {
                    String format = Common.getTextBeween(returnThis, "{datetime:", "}");
                    String val = dt.ToString(format, CultureInfo.InvariantCulture);
                    returnThis = returnThis.Replace("{datetime:" + format + "}", val);
                    index = returnThis.IndexOf("{datetime:");
                }
            } catch (Exception e) {
                // Any failure while formatting, such as a FormatException from a bad custom
                // pattern, comes out as ArgumentOutOfRangeException with the date in the message
                // and the original error as the inner exception.
                throw new ArgumentOutOfRangeException("Failed to expand date " + dt.ToString(), e);
            }
            // The author fields, badges and content are inserted after the date tokens, so braces
            // inside them are never treated as date placeholders. Null values become empty
            // strings.
            returnThis = returnThis.Replace("{author_id}", author_id == null ? "" : author_id);
            returnThis = returnThis.Replace("{author_name}", author_name == null ? "" : author_name);
            returnThis = returnThis.Replace("{author_displayname}", author_displayname == null ? "" : author_displayname);
            returnThis = returnThis.Replace("{badges}", badges == null ? "" : badges);
            if (content == null) {
                content = "";
            }
            returnThis = returnThis.Replace("{content}", content);

            return returnThis;
        }

        public override String ToString() {
            // The custom datetime form gives day-first dots and colon-separated 24-hour time,
            // which the fixed {datetime24} token, with its dashes, does not produce.
            return this.GetCustomFormat("{datetime:dd.MM.yyyy HH:mm:ss} - {author_displayname}: {content}");
        }
    }
}
