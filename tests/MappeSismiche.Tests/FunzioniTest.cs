/*
 * Checks the window's log-log interpolation between return periods and how
 * calcola_parametri_sismici fills ag, F0 and Tc* for the four limit states from a parameter
 * matrix. It also checks the clFunctionsGen helpers that turn text into numbers and arrays into
 * text and back.
 */
using System;
using Xunit;
using static MappeSismiche.Tests.Interfaccia;

namespace MappeSismiche.Tests
{
    [Collection("finestra")]
    public class FunzioniTest
    {
        [Fact]
        public void Interpolazione_della_finestra_su_colonna_e_tra_due_colonne()
        {
            esegui(() =>
            {
                frmMappaINGV finestra = new frmMappaINGV(new string[0]);
                // 0.1 at 100 years, 0.2 at 400: at 200 the exponent is ln2/ln4, so 0.1 * 2^0.5.
                Assert.Equal(0.1 * Math.Sqrt(2), finestra.interpola(0.1, 0.2, 100, 400, 200), 12);

                clParametriINGV par = campo<clParametriINGV>(finestra, "ParametriSismici");
                // This matrix replaces the one the window read, so the expected values depend only
                // on it.
                par.MatrixParSis = SpettroTest.parametri().MatrixParSis;
                finestra.calcola_parametri_sismici();
                Assert.Equal(new[] { 0.05, 0.06, 0.2, 0.25 }, new[] { par.AgSLO, par.AgSLD, par.AgSLV, par.AgSLC });
                Assert.Equal(new[] { 2.5, 2.5, 2.6, 2.7 }, par.F0);
                Assert.Equal(new[] { 0.3, 0.3, 0.33, 0.36 }, par.Tcstar);
                Assert.Equal(new[] { 0.05, 0.35 }, new[] { par.Agmin, par.Agmax });

                // Classe d'uso III: Tr 45, 75, 712, 1462, each between two columns.
                par.Cluso = 3;
                finestra.calcola_parametri_sismici();
                // This is the same rule as interpola, p1 * (p2/p1)^(ln(t/t1)/ln(t2/t1)); for AgSLO
                // it gives 0.05 * 1.2^(ln 1.5 / ln(5/3)), about 0.0578.
                Func<double, double, double, double, double, double> loglog = (p1, p2, t1, t2, t) => p1 * Math.Pow(p2 / p1, Math.Log(t / t1) / Math.Log(t2 / t1));
                Assert.Equal(loglog(0.05, 0.06, 30, 50, 45), par.AgSLO, 12);
                Assert.Equal(loglog(0.07, 0.08, 72, 101, 75), par.AgSLD, 12);
                Assert.Equal(loglog(2.6, 2.7, 475, 975, 712), par.F0[2], 12);
                Assert.Equal(loglog(0.36, 0.4, 975, 2475, 1462), par.Tcstar[3], 12);
                finestra.Dispose();
            });
        }

        [Fact]
        public void Conversione_di_testo_in_numeri()
        {
            Assert.Equal(1.5, clFunctionsGen.func_converti_string_to_db("1.5"));
            // Both comma and dot are read as the decimal mark, and when both are present the dot
            // is taken as a thousands separator.
            Assert.Equal(1.5, clFunctionsGen.func_converti_string_to_db("1,5"));
            Assert.Equal(1234.5, clFunctionsGen.func_converti_string_to_db("1.234,5"));
            Assert.Equal(0.0025, clFunctionsGen.func_converti_string_to_db("2,5E-03"), 15);
            // Empty or non-numeric text gives 0 rather than an exception.
            Assert.Equal(0, clFunctionsGen.func_converti_string_to_db(""));
            Assert.Equal(0, clFunctionsGen.func_converti_string_to_db("abc"));

            // The fraction is cut off, not rounded, so 12.9 gives 12.
            Assert.Equal(12, clFunctionsGen.func_converti_string_to_int("12.9"));
            Assert.Equal(7, clFunctionsGen.func_converti_string_to_int("7,2"));
            Assert.Equal(0, clFunctionsGen.func_converti_string_to_int("x"));
            Assert.Equal(0, clFunctionsGen.func_converti_string_to_int(""));
        }

        [Fact]
        public void Array_in_testo_e_ritorno()
        {
            string testo = clFunctionsGen.Array_to_string(new[] { 1.5, 2, 0.25 }, "double", "|", 1);
            // Each double is followed by the separator, while a string array gets separators only
            // between items.
            Assert.Equal("1.5|2|0.25|", testo);
            Assert.Equal(new[] { 1.5, 2, 0.25 }, clFunctionsGen.Array_db_from_str(testo, new[] { '|' }, false));
            // True keeps the empty piece after the last separator as a trailing 0.
            Assert.Equal(new[] { 1.5, 2, 0.25, 0 }, clFunctionsGen.Array_db_from_str(testo, new[] { '|' }, true));
            Assert.Equal("a,b", clFunctionsGen.Array_to_string(new[] { "a", "b" }, "string", ",", 1));
            // With 2 as the last argument, the array is written row by row, and each row ends with
            // one extra separator.
            Assert.Equal("1|2||3|4||", clFunctionsGen.Array_to_string(new double[,] { { 1, 2 }, { 3, 4 } }, "double", "|", 2));
            // A piece that is not a number becomes 0 in its place.
            Assert.Equal(new[] { 3, 0, 5 }, clFunctionsGen.Array_int_from_str("3|x|5|", new[] { '|' }, false));
        }
    }
}
