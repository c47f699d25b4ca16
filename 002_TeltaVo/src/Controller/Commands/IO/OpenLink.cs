/*
 * Stores the URL given at construction and, when executed, passes it unchanged to
 * Tools.openLinkInBrowser; no checking or rewriting of the URL happens here.
 */
namespace TeltaVo.Controller.Commands.IO
{
    using LansaRio.Net;
    using TeltaVo.Controller;

    public class OpenLink : ICommand
    {
        public string   URL { get; set; }



        public string Name
        {
            get
            {
                return "Open_Link";
            }
        }

        public OpenLink(string url)
        {
            this.URL = url;
        }

        /// <summary>
        /// Opens an URL inside of default webbrowser.
        /// </summary>
        public void execute()
        {
            Tools.openLinkInBrowser(URL);
        }

    }
}
