/*
 * Shared helpers for the form tests. Interfaccia funnels test code onto one background STA thread
 * through a blocking queue, waits for it and rethrows its failures, and offers lookups by name for
 * controls, fields, menu items and the property grid. ChiudiMessaggi closes and records message
 * boxes on that thread, through a WinForms timer that ticks only while messages are pumped, as in
 * attendi or a modal box's own loop. ServerMappe starts the map site process when nothing answers
 * at the configured address and reads values from its XML page. CollezioneFinestra shares a single
 * ServerMappe across every class in the "finestra" collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Mono's WinForms wants one UI thread: the form tests run one at a time on the thread below.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MappeSismiche.Tests
{
    /// <summary>
    /// Runs test code on one long-lived STA thread, so that every form lives on the same UI thread.
    /// </summary>
    static class Interfaccia
    {
        /// <summary>
        /// Unbounded queue of work for the UI thread; actions run one at a time, in the order they
        /// were added.
        /// </summary>
        static readonly BlockingCollection<Action> coda = new BlockingCollection<Action>();

        /// <summary>
        /// Runs once, on first use of the class, so every later call shares the same thread.
        /// </summary>
        static Interfaccia()
        {
            // GetConsumingEnumerable blocks while the queue is empty, so the thread waits for work
            // instead of ending.
            Thread ui = new Thread(() => { foreach (Action azione in coda.GetConsumingEnumerable()) azione(); });
            // A background thread does not keep the test process alive once the tests finish.
            ui.IsBackground = true;
            // The apartment state must be set before Start, and WinForms controls need STA.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>
        /// Blocks the calling test thread until the action has run on the UI thread, then surfaces
        /// its exception there.
        /// </summary>
        public static void esegui(Action azione)
        {
            Exception errore = null;
            ManualResetEventSlim fatto = new ManualResetEventSlim();
            coda.Add(() =>
            {
                try { azione(); }
                catch (Exception ex) { errore = ex; }
                finally { fatto.Set(); }
            });
            // After two minutes the caller gives up with a TimeoutException, though the action may
            // still be running on the UI thread.
            if (!fatto.Wait(TimeSpan.FromMinutes(2))) throw new TimeoutException("il thread dell'interfaccia non risponde");
            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace, so an
            // assertion failure points at the test line.
            if (errore != null) ExceptionDispatchInfo.Capture(errore).Throw();
        }

        /// <summary>
        /// Pumps messages until the condition holds; false after the time-out.
        /// </summary>
        public static bool attendi(Func<bool> condizione, int millisecondi = 15000)
        {
            // Call this on the UI thread: DoEvents lets timers and queued callbacks run between
            // checks.
            Stopwatch orologio = Stopwatch.StartNew();
            while (!condizione())
            {
                // The condition is checked before the clock, so a condition that is already true
                // returns true even with a zero time-out.
                if (orologio.ElapsedMilliseconds > millisecondi) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static T campo<T>(object oggetto, string nome)
        {
            // Finds an instance field, public or not, by name on the runtime type; an unknown name
            // makes GetField return null and the call throws.
            return (T)oggetto.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(oggetto);
        }

        public static T controllo<T>(Form finestra, string nome) where T : Control
        {
            // Searches nested controls too; Single throws when no control or several controls have
            // that name.
            return (T)finestra.Controls.Find(nome, true).Single();
        }

        public static ToolStripItem menu(Form finestra, string testo)
        {
            // Only top-level items of MainMenuStrip are searched, matched on their exact text.
            return finestra.MainMenuStrip.Items.Cast<ToolStripItem>().Single(v => v.Text == testo);
        }

        /// <summary>
        /// What the property grid shows: category, then item name and the value shown.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> griglia(Form finestra)
        {
            // The control named PG2 must hold exactly one TreeView; its root nodes are the
            // categories.
            TreeView albero = controllo<Control>(finestra, "PG2").Controls.OfType<TreeView>().Single();
            // Each child node's text is split at the first ": ", so "Tr: 475" gives key "Tr" and
            // value "475"; a text without ": " or a repeated name throws.
            return albero.Nodes.Cast<TreeNode>().ToDictionary(c => c.Text, c => c.Nodes.Cast<TreeNode>().ToDictionary(
                n => n.Text.Substring(0, n.Text.IndexOf(": ")), n => n.Text.Substring(n.Text.IndexOf(": ") + 2)));
        }

        public static string cartella_nuova()
        {
            // A new, randomly named directory under the temp path; nothing here deletes it.
            string cartella = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(cartella);
            return cartella;
        }

        public static double numero(string testo)
        {
            // Parses with the application's own converter, the one that produced the grid's text.
            return clFunctionsGen.func_converti_string_to_db(testo);
        }
    }

    /// <summary>
    /// Closes every message box that opens while it is active, and keeps its caption and text.
    /// </summary>
    sealed class ChiudiMessaggi : IDisposable
    {
        /// <summary>
        /// Entries have the form "caption: text" and are added on the UI thread by the timer.
        /// </summary>
        public readonly List<string> messaggi = new List<string>();
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };

        public ChiudiMessaggi()
        {
            timer.Tick += (s, e) =>
            {
                // Message boxes are recognised by their runtime type name; ToList takes a snapshot
                // so closing forms does not alter OpenForms mid-loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
                {
                    // The text is read by reflection from "msgbox_text" where that field exists;
                    // otherwise only the caption is kept.
                    FieldInfo testo = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    messaggi.Add(f.Text + ": " + (testo == null ? "" : testo.GetValue(f)));
                    f.Close();
                }
            };
            // The timer belongs to the thread that builds this object, so build it inside esegui.
            timer.Start();
        }

        public void Dispose()
        {
            // Once stopped, boxes that open later stay open.
            timer.Stop();
            timer.Dispose();
        }
    }

    /// <summary>
    /// Starts the seismic-maps replacement (stubs/SeismicMaps) on the port of App.config, unless
    /// one already answers there.
    /// </summary>
    public sealed class ServerMappe : IDisposable
    {
        /// <summary>
        /// Relative paths are appended by plain concatenation, so this address must end with the
        /// path separator.
        /// </summary>
        public static readonly string indirizzo = ConfigurationManager.AppSettings["sito_mappe_sismiche"];
        readonly Process server;

        public ServerMappe()
        {
            // When a server already answers, nothing is started and server stays null, so Dispose
            // leaves that server running.
            if (risponde()) return;
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeismicMaps.exe");
            // The port of the configured address is the only argument passed to the server.
            string porta = new Uri(indirizzo).Port.ToString();
            // Under Mono the executable is started through the mono host, with its path quoted
            // before the port.
            bool mono = Type.GetType("Mono.Runtime") != null;
            server = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + porta : porta) { UseShellExecute = false });
            // Polls every 200 ms for up to 20 s; it does not throw if the server never answers, so
            // later requests fail instead.
            Stopwatch orologio = Stopwatch.StartNew();
            while (!risponde() && orologio.ElapsedMilliseconds < 20000) Thread.Sleep(200);
        }

        static bool risponde()
        {
            // Any WebException, such as a refused connection or an HTTP error, counts as not
            // answering; other exceptions propagate.
            try { pagina("mappa.php?lat=0&lon=0"); return true; }
            catch (WebException) { return false; }
        }

        public static string pagina(string relativo)
        {
            // A new WebClient for each request, disposed when the download ends.
            using (WebClient client = new WebClient()) return client.DownloadString(indirizzo + relativo);
        }

        /// <summary>
        /// The value the site shows in element id of its calcoladati.php page for the point.
        /// </summary>
        public static double valore_sito(string lat, string lon, string id)
        {
            System.Xml.XmlDocument documento = new System.Xml.XmlDocument();
            // The query fixes Vr=50; the page must be well-formed XML or LoadXml throws.
            documento.LoadXml(pagina("calcoladati.php?lat=" + lat + "&lon=" + lon + "&Vr=50&isola=0&vis=pall"));
            // Finds the element by id anywhere in the page, for example "ag475", and parses it
            // with '.' as the decimal point; a missing id throws.
            return double.Parse(documento.SelectSingleNode("//*[@id='" + id + "']").InnerText, System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            // Kills only a process this instance started, and only while it is still running.
            if (server != null && !server.HasExited) server.Kill();
        }
    }

    /// <summary>
    /// xUnit builds one ServerMappe for every test class marked [Collection("finestra")] and
    /// disposes it after the last of them.
    /// </summary>
    [CollectionDefinition("finestra")]
    public class CollezioneFinestra : ICollectionFixture<ServerMappe>
    {
    }
}
