/*
 * Checks where the map window takes its seismic parameters from when it is built. The first source
 * is ParSism_temp.xml in the temp folder under the start folder, then the data file named on the
 * argument line. That file may be written by xml_write or be a project file of progetto elements.
 * It also checks that xml_read zeroes an array of the wrong length and reports it.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using static MappeSismiche.Tests.Interfaccia;

namespace MappeSismiche.Tests
{
    [Collection("finestra")]
    public class FileParametriTest
    {
        /// <summary>
        /// Writes the file as salva_dati does: root wrapping what xml_write returns.
        /// </summary>
        static void salva_come_programma(string file, clParametriINGV parametri)
        {
            XmlDocument documento = new XmlDocument();
            XmlNode root = documento.AppendChild(documento.CreateElement("root"));
            // The node has to belong to documento for AppendChild to accept it, which is why
            // xml_write is given the document.
            root.AppendChild(parametri.xml_write(ref documento));
            documento.Save(file);
        }

        [Fact]
        public void File_ParametriINGV_in_temp_e_da_riga_di_comando()
        {
            string temp = Path.Combine(Application.StartupPath, "temp");
            Directory.CreateDirectory(temp);
            string file_temp = Path.Combine(temp, "ParSism_temp.xml");
            salva_come_programma(file_temp, new clParametriINGV { latitudine = 41.95, longitudine = 12.5, Vn = 100, Cluso = 4, CatTerr = 4 });
            string cartella = cartella_nuova();
            // These values differ from the temp file's, so each assertion shows which file the
            // window read.
            salva_come_programma(Path.Combine(cartella, "file.xml"), new clParametriINGV { latitudine = 41.85, longitudine = 12.4, Vn = 10, Cluso = 3, CatTerr = 3, St = 1.2, nSt = 1 });
            try
            {
                esegui(() =>
                {
                    using (ChiudiMessaggi chiudi = new ChiudiMessaggi())
                    {
                        // With no arguments, the only source is the temp file.
                        frmMappaINGV finestra = new frmMappaINGV(new string[0]);
                        clParametriINGV letti = campo<clParametriINGV>(finestra, "ParametriSismici");
                        // Boxed values compare by type as well as value, so an int 100 would not
                        // equal a double 100, and these arrays also fix the field types.
                        Assert.Equal(new object[] { 41.95, 12.5, 100, 4, 4 }, new object[] { letti.latitudine, letti.longitudine, letti.Vn, letti.Cluso, letti.CatTerr });
                        finestra.Dispose();

                        // The file named on the command line is read after the temp file.
                        finestra = new frmMappaINGV(new[] { cartella + "|file.xml|Legno" });
                        letti = campo<clParametriINGV>(finestra, "ParametriSismici");
                        Assert.Equal(new object[] { 41.85, 12.4, 10, 3, 3, 1.2, 1 }, new object[] { letti.latitudine, letti.longitudine, letti.Vn, letti.Cluso, letti.CatTerr, letti.St, letti.nSt });
                        finestra.Dispose();
                        Assert.Empty(chiudi.messaggi);
                    }
                });
            }
            finally
            {
                // Every window built later in this start folder would read the temp file, so it is
                // removed even when an assertion fails.
                File.Delete(file_temp);
            }
        }

        [Fact]
        public void File_progetto_da_riga_di_comando()
        {
            string cartella = cartella_nuova();
            // In a project file the values are child elements, and arrays are joined by | with no
            // trailing separator. F0 holds two values instead of four.
            File.WriteAllText(Path.Combine(cartella, "file.xml"), "<root><progetto><latitudine>45.1</latitudine><longitudine>9.2</longitudine>"
                + "<AgSLV>0.15</AgSLV><St>1.2</St><Ss>1.1|1.2|1.3|1.4</Ss><Tcstar>0.3|0.31|0.32|0.33</Tcstar><F0>2.4|2.5</F0>"
                + "<Vn>100</Vn><Cluso>3</Cluso></progetto></root>");
            esegui(() =>
            {
                using (ChiudiMessaggi chiudi = new ChiudiMessaggi())
                {
                    frmMappaINGV finestra = new frmMappaINGV(new[] { cartella + "|file.xml|Legno" });
                    clParametriINGV letti = campo<clParametriINGV>(finestra, "ParametriSismici");
                    Assert.Equal(new object[] { 45.1, 9.2, 0.15, 1.2, 100, 3 }, new object[] { letti.latitudine, letti.longitudine, letti.AgSLV, letti.St, letti.Vn, letti.Cluso });
                    Assert.Equal(new[] { 1.1, 1.2, 1.3, 1.4 }, new[] { letti.Ss[0], letti.Ss[1], letti.Ss[2], letti.Ss[3] });
                    Assert.Equal(new[] { 0.3, 0.31, 0.32, 0.33 }, letti.Tcstar);
                    // Fewer than four values leave F0 as it was.
                    Assert.Equal(new clParametriINGV().F0, letti.F0);
                    finestra.Dispose();
                    Assert.Empty(chiudi.messaggi);
                }
            });
        }

        [Fact]
        public void Lunghezza_errata_di_un_array_azzera_e_avvisa()
        {
            esegui(() =>
            {
                using (ChiudiMessaggi chiudi = new ChiudiMessaggi())
                {
                    XmlDocument documento = new XmlDocument();
                    XmlElement nodo = (XmlElement)new clParametriINGV().xml_write(ref documento);
                    // Gives Tcstar as an attribute holding two values and an empty last piece,
                    // where four values are expected.
                    nodo.SetAttribute("Tcstar", "0.3|0.3|");
                    clParametriINGV letti = new clParametriINGV();
                    letti.xml_read(nodo);
                    // A short array is not padded: all four entries become 0, and one message
                    // names the field, with an empty caption before the colon.
                    Assert.Equal(new double[] { 0, 0, 0, 0 }, letti.Tcstar);
                    Assert.Equal(new[] { ": Impossibile leggere i dati di calcolo: \n Parametri di calcolo -> Tcstar" }, chiudi.messaggi);
                }
            });
        }
    }
}
