/*
 * Builds the map window from argument lines and checks what the constructor takes from them: the
 * title parts, a demo Auth of 0, and the destination folder and file, even when the folder name
 * arrives split at its spaces. A demo save is refused with one message and writes nothing, and the
 * Chiudi menu item disposes the window.
 */
using System.IO;
using Xunit;
using static MappeSismiche.Tests.Interfaccia;

namespace MappeSismiche.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, and all three test classes join this
    /// one.
    /// </summary>
    [Collection("finestra")]
    public class AvvioTest
    {
        [Fact]
        public void Avvio_demo_titolo_salvataggio_rifiutato_e_chiusura()
        {
            string cartella = cartella_nuova();
            esegui(() =>
            {
                using (ChiudiMessaggi chiudi = new ChiudiMessaggi())
                {
                    frmMappaINGV finestra = new frmMappaINGV(new[] { cartella + "|file.xml|Legno" });
                    finestra.Show();
                    Assert.Contains(cartella + " - ", finestra.Text);
                    Assert.Contains("file.xml - ", finestra.Text);
                    Assert.Contains("sw Legno", finestra.Text);
                    Assert.Contains("versione light/demo", finestra.Text);
                    Assert.Equal(0, finestra.Auth);
                    Assert.Empty(chiudi.messaggi);

                    menu(finestra, "Salva parametri sismici nel progetto").PerformClick();
                    // The refusal arrives as a message, so the test waits until the collector
                    // holds one before checking its text.
                    Assert.True(attendi(() => chiudi.messaggi.Count > 0));
                    Assert.Equal(new[] { "salva dati: Salvataggio dati non abilitato nella versione light/demo." }, chiudi.messaggi);
                    Assert.Empty(Directory.GetFiles(cartella));
                    Assert.False(File.Exists(Path.Combine(Path.Combine(System.Windows.Forms.Application.StartupPath, "temp"), "ParaSism_data.xml")));

                    menu(finestra, "Chiudi").PerformClick();
                    Assert.True(finestra.IsDisposed);
                }
            });
        }

        [Fact]
        public void Argomenti_divisi_agli_spazi_e_cartella_inesistente()
        {
            string cartella = cartella_nuova() + " progetto";
            Directory.CreateDirectory(cartella);
            esegui(() =>
            {
                // Splitting at spaces gives the args an unquoted command line would, and PathDest
                // shows that the constructor joins them back into one folder name.
                string[] parti = (cartella + "|file.xml|Legno").Split(' ');
                frmMappaINGV finestra = new frmMappaINGV(parti);
                Assert.Equal(cartella, finestra.PathDest);
                Assert.Equal("file.xml", finestra.FileNameDest);
                finestra.Dispose();

                // A folder that does not exist clears the file name as well.
                finestra = new frmMappaINGV(new[] { cartella + "-inesistente|file.xml|Legno" });
                Assert.Equal("", finestra.PathDest);
                Assert.Equal("", finestra.FileNameDest);
                finestra.Dispose();
            });
        }
    }
}
