// Stand-in for the seismic-maps site that the two panes of frmMappaINGV load, which can't be reached
// here. A small HTTP server on 127.0.0.1: its port comes from the command line, by default from the
// site address in the program's App.config. It serves well-formed XHTML:
//   mappa.php?lat=&lon=&Vn=&cu=&q=&Vr=&vers=2          the page of the point and its design values;
//   calcoladati.php?lat=&lon=&Vr=&isola=&vis=pall      ag, F0 and Tc* at the point for the nine
//                                                      return periods, from griglia.txt beside it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;

namespace SeismicMaps
{
    static class Program
    {
        static readonly int[] periodi_ritorno = { 30, 50, 72, 101, 140, 201, 475, 975, 2475 };

        static void Main(string[] args)
        {
            int porta = args.Length > 0 ? int.Parse(args[0]) : new Uri(ConfigurationManager.AppSettings["sito_mappe_sismiche"]).Port;
            List<double[]> griglia = leggi_griglia(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "griglia.txt"));
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + porta + "/");
            server.Start();
            Console.WriteLine("mappe sismiche su http://127.0.0.1:" + porta + "/public/app/ingv/");
            while (true)
            {
                HttpListenerContext richiesta = server.GetContext();
                int codice = 200;
                string pagina;
                try
                {
                    pagina = rispondi(richiesta.Request, griglia, ref codice);
                }
                catch (Exception ex)
                {
                    codice = 400;
                    pagina = xhtml("errore", "<p>" + SecurityElement.Escape(ex.Message) + "</p>");
                }
                byte[] corpo = Encoding.UTF8.GetBytes(pagina);
                richiesta.Response.StatusCode = codice;
                richiesta.Response.ContentType = "application/xhtml+xml; charset=utf-8";
                richiesta.Response.ContentLength64 = corpo.Length;
                richiesta.Response.OutputStream.Write(corpo, 0, corpo.Length);
                richiesta.Response.Close();
            }
        }

        /// <summary>
        /// One row per grid node: ID, LON, LAT, then ag, F0 and Tc* for each of the nine return
        /// periods. Lines that don't start with a number, such as the header, are skipped.
        /// </summary>
        static List<double[]> leggi_griglia(string file)
        {
            List<double[]> nodi = new List<double[]>();
            foreach (string riga in File.ReadAllLines(file))
            {
                string[] campi = riga.Split(new[] { ' ', '\t', ';' }, StringSplitOptions.RemoveEmptyEntries);
                int id;
                if (campi.Length < 3 + 3 * periodi_ritorno.Length || !int.TryParse(campi[0], out id)) continue;
                nodi.Add(campi.Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToArray());
            }
            return nodi;
        }

        static string rispondi(HttpListenerRequest richiesta, List<double[]> griglia, ref int codice)
        {
            string percorso = richiesta.Url.AbsolutePath;
            double lat = numero(richiesta.QueryString["lat"]);
            double lon = numero(richiesta.QueryString["lon"]);
            if (percorso.EndsWith("/mappa.php"))
            {
                return xhtml("mappa", "<p>Latitudine <span id=\"lat\">" + testo(lat) + "</span> Longitudine <span id=\"lng\">" + testo(lon) + "</span></p>"
                    + "<p><input id=\"isola\" type=\"hidden\" value=\"0\" /></p>"
                    + "<p>Vn <span id=\"Vn\">" + parametro(richiesta, "Vn") + "</span> cu <span id=\"cu\">" + parametro(richiesta, "cu") + "</span>"
                    + " Vr <span id=\"Vr\">" + parametro(richiesta, "Vr") + "</span> Cat. terreno <span id=\"CatTerr\"></span>"
                    + " Coeff. topog. <span id=\"cTopog\"></span></p>");
            }
            if (percorso.EndsWith("/calcoladati.php"))
            {
                double[] valori = valori_nel_punto(griglia, lat, lon);
                if (valori == null) return xhtml("calcola dati", "<p>Punto fuori dalla griglia.</p>");
                StringBuilder tabella = new StringBuilder("<table><tr><th>Tr</th><th>ag</th><th>F0</th><th>Tc*</th></tr>");
                for (int i = 0; i < periodi_ritorno.Length; i++)
                {
                    int tr = periodi_ritorno[i];
                    tabella.Append("<tr><td>" + tr + "</td><td id=\"ag" + tr + "\">" + valori[3 * i].ToString("0.0000", CultureInfo.InvariantCulture)
                        + "</td><td id=\"f0" + tr + "\">" + valori[3 * i + 1].ToString("0.000", CultureInfo.InvariantCulture)
                        + "</td><td id=\"tc" + tr + "\">" + valori[3 * i + 2].ToString("0.000", CultureInfo.InvariantCulture) + "</td></tr>");
                }
                return xhtml("calcola dati", tabella.Append("</table>").ToString());
            }
            codice = 404;
            return xhtml("non trovata", "<p>Pagina non trovata.</p>");
        }

        /// <summary>
        /// Inverse-distance weighted mean of the four nodes nearest the point,
        /// p = sum(p_i/d_i) / sum(1/d_i), or the node's own values when the point is on a node.
        /// Null when every node is farther than the grid's spacing.
        /// </summary>
        static double[] valori_nel_punto(List<double[]> griglia, double lat, double lon)
        {
            Func<double[], double, double, double> distanza = (n, la, lo) => Math.Sqrt((n[2] - la) * (n[2] - la) + (n[1] - lo) * (n[1] - lo));
            double passo = griglia.SelectMany(a => griglia.Where(b => b != a).Select(b => distanza(a, b[2], b[1]))).Min();
            var vicini = griglia.Select(n => new { nodo = n, d = distanza(n, lat, lon) }).OrderBy(v => v.d).Take(4).ToList();
            if (vicini[0].d > passo) return null;
            int n_valori = 3 * periodi_ritorno.Length;
            if (vicini[0].d == 0) return vicini[0].nodo.Skip(3).Take(n_valori).ToArray();
            double somma_pesi = vicini.Sum(v => 1 / v.d);
            double[] valori = new double[n_valori];
            for (int k = 0; k < n_valori; k++)
            {
                valori[k] = vicini.Sum(v => v.nodo[3 + k] / v.d) / somma_pesi;
            }
            return valori;
        }

        static double numero(string valore)
        {
            return double.Parse(valore, CultureInfo.InvariantCulture);
        }

        static string testo(double valore)
        {
            return valore.ToString("R", CultureInfo.InvariantCulture);
        }

        static string parametro(HttpListenerRequest richiesta, string nome)
        {
            return SecurityElement.Escape(richiesta.QueryString[nome] ?? "");
        }

        static string xhtml(string titolo, string corpo)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>" + titolo
                + "</title></head><body>" + corpo + "</body></html>";
        }
    }
}
