// Stand-in for Microsoft.Web.WebView2 (the Edge browser control), which needs Windows and the Edge
// runtime. It is a plain browser for well-formed XHTML pages: Navigate fetches the page over HTTP and
// keeps it as an XML document, then raises DOMContentLoaded and NavigationCompleted on the UI thread;
// ExecuteScriptAsync answers only the two script forms frmMappaINGV sends,
// document.getElementById('ID').innerHTML / .innerText / .value and
// document.getElementById('ID').innerText='...'; the control draws the page's text. It runs no
// script and draws nothing else.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        /// <summary>
        /// Both folder arguments are ignored and no browser is started, unlike WebView2, which
        /// builds its browser environment from them.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder)
        {
            return Task.FromResult(new CoreWebView2Environment());
        }

        /// <summary>
        /// This does nothing here, while in WebView2 it sets the folder the loader DLL is taken
        /// from.
        /// </summary>
        public static void SetLoaderDllFolderPath(string folderPath)
        {
        }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; internal set; }
    }

    public class CoreWebView2DOMContentLoadedEventArgs : EventArgs
    {
    }

    public class CoreWebView2
    {
        private static readonly Regex script_elemento = new Regex(@"^document\.getElementById\('([^']*)'\)\.(innerHTML|innerText|value)(?:='((?:[^'\\]|\\.)*)')?;?$");
        private readonly WinForms.WebView2 controllo;
        internal XmlDocument documento;

        public event EventHandler<CoreWebView2DOMContentLoadedEventArgs> DOMContentLoaded;

        internal CoreWebView2(WinForms.WebView2 controllo)
        {
            this.controllo = controllo;
        }

        /// <summary>
        /// A page that can't be fetched or read leaves an empty document and IsSuccess false.
        /// </summary>
        public void Navigate(string uri)
        {
            // The page is fetched on the calling thread before Navigate returns, unlike WebView2,
            // whose Navigate returns at once and loads the page in the background.
            XmlDocument pagina = null;
            try
            {
                string testo;
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    testo = client.DownloadString(uri);
                }
                XmlReaderSettings impostazioni = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                pagina = new XmlDocument();
                using (XmlReader lettore = XmlReader.Create(new StringReader(testo), impostazioni))
                {
                    pagina.Load(lettore);
                }
            }
            catch (Exception)
            {
                pagina = null;
            }
            if (!controllo.IsHandleCreated)
            {
                IntPtr crea_handle = controllo.Handle;
            }
            controllo.BeginInvoke(new Action(() =>
            {
                documento = pagina;
                if (DOMContentLoaded != null) DOMContentLoaded(this, new CoreWebView2DOMContentLoadedEventArgs());
                controllo.navigazione_completata(pagina != null);
            }));
        }

        /// <summary>
        /// Returns the result JSON-encoded, and "null" when the element is missing.
        /// </summary>
        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            Match m = script_elemento.Match(javaScript.Trim());
            // Any other script throws here, unlike WebView2, which runs whatever script it is
            // given.
            if (!m.Success) throw new NotSupportedException("Script non gestito: " + javaScript);
            XmlElement elemento = documento == null ? null : documento.SelectSingleNode("//*[@id='" + m.Groups[1].Value + "']") as XmlElement;
            if (elemento == null) return Task.FromResult("null");
            string proprieta = m.Groups[2].Value;
            if (m.Groups[3].Success)
            {
                string valore = togli_escape(m.Groups[3].Value);
                if (proprieta == "value") elemento.SetAttribute("value", valore);
                else elemento.InnerText = valore;
                controllo.Invalidate();
                return Task.FromResult(json(valore));
            }
            if (proprieta == "innerHTML") return Task.FromResult(json(elemento.InnerXml));
            if (proprieta == "value") return Task.FromResult(json(elemento.GetAttribute("value")));
            return Task.FromResult(json(elemento.InnerText));
        }

        private static string togli_escape(string letterale)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < letterale.Length; i++)
            {
                char c = letterale[i];
                if (c == '\\' && i + 1 < letterale.Length)
                {
                    c = letterale[++i];
                    if (c == 'n') c = '\n';
                    else if (c == 'r') c = '\r';
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static string json(string testo)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in testo)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append("\\n");
                else if (c == '\r') sb.Append("\\r");
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : Control, ISupportInitialize
    {
        public bool AllowExternalDrop { get; set; }
        public object CreationProperties { get; set; }
        /// <summary>
        /// ZoomFactor is only stored, so the page is always drawn at one size, and it starts at 0,
        /// where WebView2 starts at 1.
        /// </summary>
        public double ZoomFactor { get; set; }
        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public Color DefaultBackgroundColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// The environment is ignored and the core is made at once, while WebView2 starts the
        /// browser process with the given environment.
        /// </summary>
        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 == null) CoreWebView2 = new CoreWebView2(this);
            return Task.FromResult(0);
        }

        public Task<string> ExecuteScriptAsync(string script)
        {
            return CoreWebView2.ExecuteScriptAsync(script);
        }

        internal void navigazione_completata(bool riuscita)
        {
            Invalidate();
            if (NavigationCompleted != null) NavigationCompleted(this, new CoreWebView2NavigationCompletedEventArgs { IsSuccess = riuscita });
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            XmlDocument documento = CoreWebView2 == null ? null : CoreWebView2.documento;
            if (documento == null) return;
            StringBuilder testo = new StringBuilder();
            foreach (XmlNode nodo in documento.SelectNodes("//text()"))
            {
                if (nodo.Value.Trim() != "") testo.Append(nodo.Value.Trim()).Append("  ");
            }
            TextRenderer.DrawText(e.Graphics, testo.ToString(), Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
        }
    }
}
