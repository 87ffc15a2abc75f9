/*
 * Builds a plugin panel on BasePanel whose single page holds a web address. Initialize reads the
 * address from the registry under KeyPath, falling back to a fixed default, and replaces the page
 * list with one NotePage for it. InitializeLayouts supplies a layout string for each screen
 * orientation. The edit form lets the user type a new address and, on OK, rebuilds the page the
 * same way.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using TitaniumAlloyPlugin;

namespace TitaniumAlloyExample
{
    /// <summary>
    /// One page showing a note; tapping it opens the note's web address.
    /// </summary>
    public class NotePage : BasePanelPage
    {
        /// <summary>
        /// Hands the address to the base page as its third argument, with empty strings for the
        /// other three.
        /// </summary>
        public NotePage(string url)
            : base("", "", url, "")
        {
        }
    }

    /// <summary>
    /// A third-party panel: its layout for the 480x800 pair of screens, one page, and an edit form
    /// for the page's address. BasePanel saves all of it.
    /// </summary>
    public class ExamplePanel : BasePanel
    {
        /// <summary>
        /// Relative to HKLM; Initialize appends \Page1 and reads the ActionURL value there.
        /// </summary>
        const string KeyPath = @"Software\Microsoft\CHome\TAExample";

        public ExamplePanel()
            : base("TAExample", "Example Note")
        {
        }

        public string Url { get; set; }

        protected override void InitializeLayouts()
        {
            // The base call goes first, so the two assignments below replace whatever it put at
            // these indexes.
            base.InitializeLayouts();
            layouts[(int)Resolution.R480x800] = "<Layout Name=\"TAExample\" Resolution=\"480x800\"><Text Binding=\"PluginLabel\" /></Layout>";
            layouts[(int)Resolution.R800x480] = "<Layout Name=\"TAExample\" Resolution=\"800x480\"><Text Binding=\"PluginLabel\" /></Layout>";
        }

        public override void Initialize()
        {
            // Registry.GetValue gives null when the key or the value is missing, and ?? then takes
            // the default address.
            Url = (string)Registry.GetValue(Common.HKLM + "\\" + KeyPath + "\\Page1", Common.ActionURL, null) ?? "http://example.org/";
            // Clearing first keeps the list at one page however often Initialize runs.
            pages.Clear();
            pages.Add(new NotePage(Url));
        }

        public override bool IsResolutionSupported(int width, int height)
        {
            // Both orientations pass, since 800x480 has the same product as 480x800 (384000); the
            // portrait layout string must also be non-empty.
            return layouts[(int)Resolution.R480x800].Length > 0 && (width * height == 480 * 800);
        }

        public override bool HasEditForm() { return true; }

        /// <summary>
        /// A new form is built on each call; only the OK click changes Url and the pages, so
        /// closing the form any other way keeps the old address.
        /// </summary>
        public override Form GetEditForm()
        {
            Form form = new Form();
            TextBox url = new TextBox();
            url.Name = "url";
            url.Text = Url;
            url.Dock = DockStyle.Top;
            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Bottom;
            ok.Click += delegate
            {
                Url = url.Text;
                pages.Clear();
                pages.Add(new NotePage(Url));
                form.Close();
            };
            form.Controls.Add(url);
            form.Controls.Add(ok);
            form.ClientSize = new Size(240, 120);
            return form;
        }
    }
}
