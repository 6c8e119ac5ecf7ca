/*
 * End-to-end tests of the map form. Each runs on the UI thread through esegui and opens the form
 * with no arguments. It reads the limit-state values from the property grid and compares them with
 * what the map site returns for the same point. ChiudiMessaggi records any message box, so a
 * failed load appears as a recorded message instead of blocking the test.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using Xunit;
using static MappeSismiche.Tests.Interfaccia;

namespace MappeSismiche.Tests
{
    [Collection("finestra")]
    public class MappaTest
    {
        /// <summary>
        /// Order matches the indexes 0 to 3 of the periods passed to verifica_valori.
        /// </summary>
        static readonly string[] stati_limite = { "SLO", "SLD", "SLV", "SLC" };

        /// <summary>
        /// Works only when each period is itself a column of the site, since the site's value is
        /// read directly and not interpolated.
        /// </summary>
        static void verifica_valori(Form finestra, string lat, string lon, int[] periodi)
        {
            var valori = griglia(finestra);
            for (int i = 0; i < 4; i++)
            {
                var stato = valori[stati_limite[i]];
                Assert.Equal(periodi[i].ToString(), stato["Tr"]);
                // Element ids join a prefix and the period, for example "ag475" for SLV at Vr 50;
                // grid values are parsed with numero and compared to five decimals.
                Assert.Equal(ServerMappe.valore_sito(lat, lon, "ag" + periodi[i]), numero(stato["ag"]), 5);
                Assert.Equal(ServerMappe.valore_sito(lat, lon, "f0" + periodi[i]), numero(stato["Fo"]), 5);
                Assert.Equal(ServerMappe.valore_sito(lat, lon, "tc" + periodi[i]), numero(stato["Tc*"]), 5);
            }
        }

        [Fact]
        public void Caricamento_e_aggiornamento_dei_parametri_dalla_mappa()
        {
            esegui(() =>
            {
                using (ChiudiMessaggi chiudi = new ChiudiMessaggi())
                {
                    // With no arguments the form opens at the default point and parameters that
                    // the link below shows.
                    frmMappaINGV finestra = new frmMappaINGV(new string[0]);
                    finestra.Show();
                    // The map link is the menu's only ToolStripTextBox.
                    ToolStripTextBox link = finestra.MainMenuStrip.Items.OfType<ToolStripTextBox>().Single();
                    Assert.Equal(ServerMappe.indirizzo + "mappa.php?lat=41.9102251&lon=12.4470326&Vn=50&cu=1&q=5&Vr=50&vers=2", link.Text);
                    verifica_valori(finestra, "41.9102251", "12.4470326", new[] { 30, 50, 475, 975 });

                    // The user picks another point on the map, then updates the values from it.
                    WebView2 mappa = controllo<WebView2>(finestra, "wB1");
                    // The script task is not awaited; the assertion after the click expects the
                    // update to have read this latitude.
                    mappa.ExecuteScriptAsync("document.getElementById('lat').innerText='41.93'");
                    // PerformClick runs the menu handler at once, on this UI thread.
                    menu(finestra, "Aggiorna par. sismici da mappa").PerformClick();
                    Assert.Equal("41.93", griglia(finestra)["parametri sismici"]["latitudine"]);
                    // Only the latitude changed, so the longitude stays at its default.
                    verifica_valori(finestra, "41.93", "12.4470326", new[] { 30, 50, 475, 975 });
                    Assert.Empty(chiudi.messaggi);

                    // A point outside the grid of the site has no values.
                    mappa.ExecuteScriptAsync("document.getElementById('lat').innerText='45.5'");
                    // The site grid does not cover 45.5, so loading fails.
                    menu(finestra, "Aggiorna par. sismici da mappa").PerformClick();
                    // The error box appears later; attendi pumps messages so that ChiudiMessaggi's
                    // timer can tick and close it.
                    Assert.True(attendi(() => chiudi.messaggi.Count > 0));
                    // Exactly one message, with its caption and text.
                    Assert.Equal(new[] { "carica param. sismici da sito: Impossibile caricare i parametri sismici dal sito." }, chiudi.messaggi);
                    // Closed inside the using block, while boxes are still being closed.
                    finestra.Close();
                }
            });
        }

        [Fact]
        public void Classe_d_uso_III_ricalcola_periodi_e_valori_interpolati()
        {
            esegui(() =>
            {
                using (ChiudiMessaggi chiudi = new ChiudiMessaggi())
                {
                    frmMappaINGV finestra = new frmMappaINGV(new string[0]);
                    finestra.Show();
                    // Selecting the "classe d'uso" node under the first category makes the grid
                    // show its editing ComboBox.
                    Control pg2 = controllo<Control>(finestra, "PG2");
                    TreeView albero = pg2.Controls.OfType<TreeView>().Single();
                    albero.SelectedNode = albero.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith("classe d'uso"));
                    // The ComboBox is a child of one of PG2's child controls, not of PG2 itself.
                    ComboBox scelte = pg2.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<ComboBox>()).Single();
                    scelte.SelectedIndex = scelte.Items.IndexOf("III");
                    // The recalculation is not immediate; SLO at 45 shows that Vr 75 has been
                    // applied.
                    Assert.True(attendi(() => griglia(finestra)["SLO"]["Tr"] == "45"));

                    // Vr = 50 * 1.5 = 75 gives Tr = -75 / ln(1 - Pvr) = 45, 75, 712, 1462.
                    var valori = griglia(finestra);
                    Assert.Equal("III", valori["parametri sismici"]["classe d'uso"]);
                    Assert.Equal("75", valori["parametri sismici"]["Vr"]);
                    // Only 75 for SLD coincides with its Vr; the other periods fall between site
                    // columns, so their values are interpolated.
                    Assert.Equal(new[] { "45", "75", "712", "1462" }, stati_limite.Select(s => valori[s]["Tr"]));
                    // SLD: log-log interpolation between the site's values at 72 and 101 years.
                    string lat = "41.9102251", lon = "12.4470326";
                    double ag72 = ServerMappe.valore_sito(lat, lon, "ag72"), ag101 = ServerMappe.valore_sito(lat, lon, "ag101");
                    // Same as ag72 * (ag101/ag72)^(ln(75/72) / ln(101/72)).
                    double atteso = Math.Exp(Math.Log(ag72) + Math.Log(ag101 / ag72) / Math.Log(101.0 / 72.0) * Math.Log(75.0 / 72.0));
                    Assert.Equal(atteso, numero(valori["SLD"]["ag"]), 5);
                    Assert.Empty(chiudi.messaggi);
                    finestra.Close();
                }
            });
        }
    }
}
