/*
 * Describes one choice offered on a message: a name, display text, an emphasis type and an Action
 * callback. Its JSON carries only the name, text and type.
 */
using LansaRio.Serialization;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using System;

namespace TeltaVo.Model
{
    public class MessageOption
    {
        public enum OptionType {Default, Recomended, NotRecommended }

        public string Name { get; set; }
        public Action Callback { get; set; }
        public string Text { get; set; }
        public OptionType Type { get; set; }

        public MessageOption(string name, Action callback, string text, OptionType type = OptionType.Default)
        {
            this.Name = name;
            this.Callback = callback;
            this.Text = text;
            this.Type = type;
        }

        /// <summary>
        /// The command is not run here; the wrapped Action enqueues it on the main controller's
        /// command queue each time the callback is invoked.
        /// </summary>
        public MessageOption(string name, ICommand command, string text, OptionType type = OptionType.Default) : this(name, () => {MainController.getInstance().commandQueue.enqueueCommand(command);}, text,type)
        {
        }

        public Newtonsoft.Json.Linq.JObject getJSON()
        {
            return new JObject()
            {
                ["Name"] = this.Name,
                ["Text"] = this.Text,
                ["Type"] = Enum.GetName(typeof(OptionType),this.Type)
            };
        }
    }
}
