/*
 * Describes a notification for the user: title, content, type, display time and an optional
 * command or choice options. It converts to a JObject that leaves out the command and the option
 * callbacks.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.Commands;
using System;
using System.Collections.Generic;

namespace TeltaVo.Model
{
    public class Message
    {
        public enum MessageType {  Error, Debug,  Info }

        public int Id { get; private set; }
        public string Title { get; private set; }
        public string Content { get; private set; }
        public int ShowTime { get; private set; }
        public MessageType Type { get; private set; }

        public ICommand AttachedCommand { get; set; }
        public List<MessageOption> Options { get; set; }

        public Message(string title, string content, MessageType type, ICommand attachedCommand = null, int? showTime = null, List<MessageOption> options = null)
        {
            // Id is drawn from a new Random in the range 1 to int.MaxValue - 1.
            this.Id = new Random().Next(1, int.MaxValue);
            this.Title = title;
            this.Content = content;
            this.Type = type;
            this.AttachedCommand = attachedCommand;
            this.Options = options;
            // Without an explicit value, errors get a ShowTime of 15 and the other types 5.
            if (showTime == null)
            {
                if (type == MessageType.Error)
                {
                    this.ShowTime = 15;
                }
                else
                {
                    this.ShowTime = 5;
                }
            }
            else
            {
                this.ShowTime = (int)showTime;
            }
        }

        public Newtonsoft.Json.Linq.JObject getSimpleJSON()
        {
            JObject j = new JObject();
            j["Id"] = this.Id;
            j["Title"] = this.Title;
            j["Content"] = this.Content;
            // Type is written as the enum name, for example "Error".
            j["Type"] = Enum.GetName(typeof(MessageType), this.Type);
            j["ShowTime"] = ShowTime;
            // Options appear only when the list has at least one entry.
            if (Options != null && Options.Count > 0)
            {
                var jopts = new JArray();
                foreach (var option in Options)
                {
                    jopts.Add(option.getJSON());
                }
                j["Options"] = jopts;
            }
            return j;
        }
    }
}
