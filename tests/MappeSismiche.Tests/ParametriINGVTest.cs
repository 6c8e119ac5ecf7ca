/*
 * Unit tests of clParametriINGV. They cover return periods from Vn, class of use and Pvr,
 * interpolation of the map parameters, Ss and Cc per soil category, the corner periods with
 * measured overrides, T1 and mid, and an XML round trip. Most run directly on the test thread;
 * only the XML test goes through esegui, since it may show message boxes. They call no server, but
 * share the "finestra" collection and so run one at a time with the form tests.
 */
using System;
using System.Linq;
using System.Xml;
using Xunit;
using static MappeSismiche.Tests.Interfaccia;

namespace MappeSismiche.Tests
{
    [Collection("finestra")]
    public class ParametriINGVTest
    {
        [Fact]
        public void Tr_da_vita_nominale_classe_d_uso_e_Pvr()
        {
            // Tr = -Vr / ln(1 - Pvr), rounded: Vr 50 gives 30.1, 50.3, 474.6, 974.8.
            clParametriINGV par = new clParametriINGV();
            // A new instance gives Vr 50, so the four limit states sit exactly on the 30, 50, 475
            // and 975 year columns.
            Assert.Equal(new double[] { 30, 50, 475, 975 }, par.Tr);
            // Vr = 10 * 0.7 = 7: 4.2 and 7.0 are raised to 30; 66.4, 136.5.
            par.Vn = 10;
            // Class of use 1 multiplies Vn by 0.7.
            par.Cluso = 1;
            Assert.Equal(new double[] { 30, 30, 66, 136 }, par.Tr);
            // Classe d'uso IV doubles Vn; a positive Vrmod replaces Vn*cu.
            par.Cluso = 4;
            Assert.Equal(20, par.Vr);
            par.Vrmod = 100;
            // Vr 100: -100 / ln(0.19) = 60.2, -100 / ln(0.37) = 100.6, -100 / ln(0.9) = 949.1 and
            // -100 / ln(0.95) = 1949.6, rounded to 60, 101, 949 and 1950.
            Assert.Equal(new double[] { 60, 101, 949, 1950 }, par.Tr);
            par.Tr_espl[2] = 500;
            // An explicit Tr_espl entry replaces the computed period for that limit state.
            Assert.Equal(500, par.Tr[2]);
        }

        [Fact]
        public void Parametri_da_Tr_su_griglia_tra_due_colonne_e_fuori()
        {
            // MatrixParSis rows are ag, F0 and Tc*, with one column per map return period; 475
            // years is column 6 and 201 years is column 5.
            clParametriINGV par = SpettroTest.parametri();
            var su_colonna = par.Calcola_param_sismici_da_Tr(475, false);
            // On an exact column the stored values come back unchanged, so plain equality is
            // enough.
            Assert.Equal(new[] { 0.2, 2.6, 0.33 }, new[] { su_colonna["agg"], su_colonna["F0"], su_colonna["Tcstar"] });
            // Between 201 and 475: ln p = ln p1 + ln(p2/p1) / ln(475/201) * ln(300/201).
            double esponente = Math.Log(300.0 / 201) / Math.Log(475.0 / 201);
            var tra = par.Calcola_param_sismici_da_Tr(300, false);
            // The exponent is about 0.466, so agg is about 0.11 * 1.818^0.466, roughly 0.145.
            Assert.Equal(0.11 * Math.Pow(0.2 / 0.11, esponente), tra["agg"], 9);
            Assert.Equal(2.58 * Math.Pow(2.6 / 2.58, esponente), tra["F0"], 9);
            Assert.Equal(0.32 * Math.Pow(0.33 / 0.32, esponente), tra["Tcstar"], 9);
            // Below 30 the first column is scaled by Tr/30, Tr no lower than 10, unless limit_30.
            Assert.Equal(0.05, par.Calcola_param_sismici_da_Tr(30, false)["agg"], 12);
            var sotto = par.Calcola_param_sismici_da_Tr(20, false);
            Assert.Equal(0.05 * 2 / 3, sotto["agg"], 12);
            Assert.Equal(2.5 * 2 / 3, sotto["F0"], 12);
            // All three values are scaled, so Tc* is 0.3 * 2/3.
            Assert.Equal(0.2, sotto["Tcstar"], 12);
            // Tr 5 is raised to 10, so the factor is 10/30.
            Assert.Equal(0.05 / 3, par.Calcola_param_sismici_da_Tr(5, false)["agg"], 12);
            // With limit_30, Tr 20 is treated as 30 and returns the first column unscaled.
            Assert.Equal(0.05, par.Calcola_param_sismici_da_Tr(20, true)["agg"]);
            var sopra = par.Calcola_param_sismici_da_Tr(3000, false);
            // Beyond the last column the last column's values are returned unchanged.
            Assert.Equal(new[] { 0.35, 2.8, 0.4 }, new[] { sopra["agg"], sopra["F0"], sopra["Tcstar"] });
        }

        [Fact]
        public void Ss_e_Cc_per_categoria_di_suolo_con_i_limiti()
        {
            clParametriINGV par = new clParametriINGV { AgSLO = 0.039, AgSLD = 0.2, AgSLV = 0.3, AgSLC = 0.5 };
            par.F0 = new[] { 2.5, 2.5, 2.5, 2.5 };
            par.Tcstar = new[] { 0.25, 0.3, 0.35, 0.4 };
            // F0*ag = 0.0975, 0.5, 0.75, 1.25; Ss = a - b*F0*ag between the category's limits.
            var attesi = new[]
            {
                new { cat = 1, Ss = new[] { 1.0, 1.0, 1.0, 1.0 }, c = 1.0, e = 0.0 },
                new { cat = 2, Ss = new[] { 1.2, 1.2, 1.1, 1.0 }, c = 1.10, e = -0.2 },
                new { cat = 3, Ss = new[] { 1.5, 1.4, 1.25, 1.0 }, c = 1.05, e = -0.33 },
                new { cat = 4, Ss = new[] { 1.8, 1.65, 1.275, 0.9 }, c = 1.25, e = -0.5 },
                new { cat = 5, Ss = new[] { 1.6, 1.45, 1.175, 1.0 }, c = 1.15, e = -0.4 }
            };
            // For category 2 the expected Ss values fit 1.4 - 0.4 * F0 * ag kept within 1.0 and
            // 1.2: 1.361 is cut to 1.2, 0.9 is raised to 1.0.
            foreach (var a in attesi)
            {
                par.CatTerr = a.cat;
                par.calcola_Ss();
                // Ss has more than four entries; only the four limit states are compared, rounded
                // to nine decimals.
                Assert.Equal(a.Ss, par.Ss.Take(4).Select(v => Math.Round(v, 9)));
                // Cc = c * Tc*^e per limit state; category 1 gives 1 for each.
                Assert.Equal(par.Tcstar.Select(t => Math.Round(a.c * Math.Pow(t, a.e), 9)), par.Cc.Select(v => Math.Round(v, 9)));
            }
            par.tipo_dati = 1;
            par.rsl_Ss[2] = 1.33;
            // With tipo_dati 1 the measured rsl_Ss entry replaces the computed Ss for that state.
            par.calcola_Ss();
            Assert.Equal(1.33, par.Ss[2]);
        }

        [Fact]
        public void Tc_Tb_Td_con_i_valori_rilevati()
        {
            // Only CatTerr is set; with Td = 4 ag + 1.6 the expected Td values put the default ag
            // at 0.039, 0.047, 0.091 and 0.108.
            clParametriINGV par = new clParametriINGV { CatTerr = 2 };
            // Tc = 1.10 * Tc*^0.8, Tb = Tc / 3, Td = 4 ag + 1.6.
            double[] Tc = par.Tcstar.Select(t => 1.10 * Math.Pow(t, 0.8)).ToArray();
            Assert.Equal(Tc.Select(v => Math.Round(v, 9)), par.Tc.Select(v => Math.Round(v, 9)));
            Assert.Equal(Tc.Select(v => Math.Round(v / 3, 9)), par.Tb.Select(v => Math.Round(v, 9)));
            Assert.Equal(new[] { 1.756, 1.788, 1.964, 2.032 }, par.Td.Select(v => Math.Round(v, 9)));
            // With tipo_dati 1 a positive measured value replaces the computed one; Tb follows Tc.
            par.tipo_dati = 1;
            par.rsl_Tc[1] = 0.6;
            // Tb[2] is set directly, while Tb[1] follows the overridden Tc: 0.6 / 3 = 0.2.
            par.rsl_Tb[2] = 0.2;
            par.rsl_Td[3] = 3.0;
            Assert.Equal(new[] { Tc[0], 0.6, Tc[2], Tc[3] }.Select(v => Math.Round(v, 9)), par.Tc.Select(v => Math.Round(v, 9)));
            Assert.Equal(new[] { Tc[0] / 3, 0.2, 0.2, Tc[3] / 3 }.Select(v => Math.Round(v, 9)), par.Tb.Select(v => Math.Round(v, 9)));
            Assert.Equal(3.0, par.Td[3]);
            // Entries with no measured value keep the computed ones.
            Assert.Equal(1.756, par.Td[0], 9);
        }

        [Fact]
        public void T1_secondo_T1rif_e_mid()
        {
            // 0.05 * 10^0.75 is about 0.281.
            clParametriINGV par = new clParametriINGV { H = 10, T1_npiani = 4 };
            Assert.Equal(0.05 * Math.Pow(10, 0.75), par.T1, 9);
            par.H = 1000;
            Assert.Equal(0.05 * Math.Pow(10, 0.75), par.T1, 9);
            // T1rif -2 fixes T1 at 0.4 s.
            par.T1rif = -2;
            Assert.Equal(0.4, par.T1, 9);
            // T1rif -3 takes the midpoint of Tb and Tc of SLD.
            par.T1rif = -3;
            Assert.Equal((par.Tb[1] + par.Tc[1]) / 2, par.T1, 9);
            // mid: q from Tc of SLC on; below it 1 + (q - 1) Tc / T1, at most 5q - 4.
            double Tc3 = par.Tc[3];
            // A positive T1rif is used as T1 directly.
            par.T1rif = 0.7;
            Assert.Equal(0.7, par.T1);
            // 0.7 is at or above Tc of SLC, so mid equals q, which is 5 here.
            Assert.Equal(5, par.mid);
            par.T1rif = 0.2;
            // Below Tc of SLC, q - 1 = 4 gives 1 + 4 * Tc / 0.2.
            Assert.Equal(1 + 4 * Tc3 / 0.2, par.mid, 9);
            par.T1rif = 0.05;
            // 1 + 4 * Tc / 0.05 would pass 5 * 5 - 4 = 21, so it is held at 21.
            Assert.Equal(21, par.mid);
        }

        [Fact]
        public void Xml_write_poi_xml_read_restituisce_gli_stessi_valori()
        {
            clParametriINGV par = SpettroTest.parametri();
            par.latitudine = 45.123;
            par.longitudine = 9.87;
            par.Vn = 100;
            par.Cluso = 3;
            par.nSt = 2;
            par.H = 12.5;
            par.T1rif = 0.45;
            // Index 5 lies beyond the four limit states, so entries past the first four are
            // checked as well.
            par.Ss[5] = 1.3;
            XmlDocument documento = new XmlDocument();
            // Reading or writing may show message boxes, which need the UI thread and
            // ChiudiMessaggi.
            esegui(() =>
            {
                using (ChiudiMessaggi chiudi = new ChiudiMessaggi())
                {
                    clParametriINGV letti = new clParametriINGV();
                    // xml_write fills documento through ref; its result is read straight back into
                    // a new instance.
                    letti.xml_read(par.xml_write(ref documento));
                    Assert.Empty(chiudi.messaggi);
                    // CatTerr 1, St 1.2, q 4 and AgSLV 0.2 come from the SpettroTest fixture; the
                    // other values are set above.
                    Assert.Equal(new object[] { 45.123, 9.87, 100, 3, 1, 2, 1.2, 4.0, 12.5, 0.45, 0.2 },
                        new object[] { letti.latitudine, letti.longitudine, letti.Vn, letti.Cluso, letti.CatTerr, letti.nSt, letti.St, letti.q, letti.H, letti.T1rif, letti.AgSLV });
                    Assert.Equal(par.F0, letti.F0);
                    Assert.Equal(par.Tcstar, letti.Tcstar);
                    Assert.Equal(par.Ss, letti.Ss);
                    // xUnit compares the two 3-by-9 matrices element by element.
                    Assert.Equal(par.MatrixParSis, letti.MatrixParSis);
                }
            });
        }
    }
}
