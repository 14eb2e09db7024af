// Stand-in for the Coding4Fun toolkit (Coding4Fun.Phone.Controls): prompts and toasts show on the screen log;
// open prompts are in StandIn.Phone.Prompts.
using System.Collections.Generic;
using System.Windows.Controls;

namespace Coding4Fun.Phone.Controls
{
    public class MessagePrompt
    {
        public MessagePrompt()
        {
            var ok = new Button { Content = "ok" };
            ok.Click += (s, e) => Hide();
            ActionPopUpButtons = new List<Button> { ok };
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public object Body { get; set; }
        public bool IsAppBarVisible { get; set; }
        public List<Button> ActionPopUpButtons { get; private set; }

        /// <summary>
        /// Only records the prompt and writes a log line, whereas the toolkit's prompt opens a
        /// popup over the page.
        /// </summary>
        public void Show()
        {
            var body = Body as TextBlock;
            StandIn.Phone.Prompts.Add(this);
            StandIn.Phone.Show(string.Format("prompt: {0} | {1}", Title, body == null ? Message : body.Text));
        }

        public void Hide()
        {
            StandIn.Phone.Prompts.Remove(this);
            StandIn.Phone.Show("prompt closed: " + Title);
        }
    }

    public class ToastPrompt
    {
        public string Title { get; set; }
        public string Message { get; set; }

        public void Show()
        {
            StandIn.Phone.Show(string.Format("toast: {0} | {1}", Title, Message));
        }
    }
}
