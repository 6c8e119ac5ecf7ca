using System;
using Xunit;
using static MappeSismiche.Tests.Interfaccia;

namespace MappeSismiche.Tests
{
    [Collection("finestra")]
    public class SpettroTest
    {
        /// <summary>
        /// Category A (Ss = 1, Cc = 1, so Tc = Tc*), St 1.2, q 4, Xi 5 (eta 1); the map columns at
        /// 30, 50, 475 and 975 years match the four limit states of Vn 50, classe d'uso II.
        /// </summary>
        internal static clParametriINGV parametri()
        {
            clParametriINGV par = new clParametriINGV { CatTerr = 1, St = 1.2, q = 4, AgSLO = 0.05, AgSLD = 0.06, AgSLV = 0.2, AgSLC = 0.25 };
            par.F0 = new[] { 2.5, 2.5, 2.6, 2.7 };
            par.Tcstar = new[] { 0.3, 0.3, 0.33, 0.36 };
            par.MatrixParSis = new[,]
            {
                { 0.05, 0.06, 0.07, 0.08, 0.09, 0.11, 0.2, 0.25, 0.35 },
                { 2.5, 2.5, 2.52, 2.54, 2.56, 2.58, 2.6, 2.7, 2.8 },
                { 0.3, 0.3, 0.31, 0.31, 0.32, 0.32, 0.33, 0.36, 0.4 }
            };
            return par;
        }

        [Fact]
        public void Punti_spettro_elastici_per_SLO_SLD_e_divisi_per_q_per_SLV_SLC()
        {
            clParametriINGV par = parametri();
            par.Ss[6] = 1.5;
            par.spettro.calcola_punti_spettro(ref par);
            double[,] m = par.spettro.MatrSpettri;
            // ag*S, Tb = Tc/3, Tc, Td = 4ag + 1.6, plateau ag*S*eta*F0/q, plateau*Tc/Td.
            double[][] attesi =
            {
                new[] { 0.06, 0.1, 0.3, 1.8, 0.15, 0.15 * 0.3 / 1.8 },
                new[] { 0.072, 0.1, 0.3, 1.84, 0.18, 0.18 * 0.3 / 1.84 },
                new[] { 0.2 * 1.5 * 1.2, 0.11, 0.33, 2.4, 0.2 * 1.8 * 2.6 / 4, 0.2 * 1.8 * 2.6 / 4 * 0.33 / 2.4 },
                new[] { 0.3, 0.12, 0.36, 2.6, 0.2025, 0.2025 * 0.36 / 2.6 }
            };
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 6; j++)
                    Assert.Equal(attesi[i][j], m[i, j], 9);
        }

        [Fact]
        public void Sed_nei_quattro_tratti_e_minimo_solo_per_SLC()
        {
            clParametriINGV par = parametri();
            par.spettro.calcola_punti_spettro(ref par);
            // SLV elastic: ag*S*F0 = 0.2*1.2*2.6 = 0.624, Tb 0.11, Tc 0.33, Td 2.4.
            Assert.Equal(0.24, par.spettro.Sed(0, 2, true, ref par), 9);
            Assert.Equal(0.624, par.spettro.Sed(0.2, 2, true, ref par), 9);
            Assert.Equal(0.624 * 0.33, par.spettro.Sed(1.0, 2, true, ref par), 9);
            Assert.Equal(0.624 * 0.33 * 2.4 / 9, par.spettro.Sed(3.0, 2, true, ref par), 9);
            // Design: eta = 1/q; only SLC is floored at 0.2*ag.
            Assert.Equal(0.156 * 0.33 * 2.4 / 16, par.spettro.Sed(4.0, 2, false, ref par), 9);
            Assert.Equal(0.05, par.spettro.Sed(4.0, 3, false, ref par), 9);
            // SLO is always elastic.
            Assert.Equal(0.15, par.spettro.Sed(0.2, 0, false, ref par), 9);
        }

        [Fact]
        public void Sed_gen_di_progetto_ha_il_minimo_0_2_ag()
        {
            clParametriINGV par = parametri();
            // ag 0.25, Tc* 0.36, F0 2.7: Td 2.6; design plateau 0.25*1.2*2.7/4 = 0.2025.
            Assert.Equal(0.2025, par.spettro.Sed_gen(0.2, 0.25, 0.36, 2.7, false, ref par), 9);
            Assert.Equal(0.05, par.spettro.Sed_gen(4.0, 0.25, 0.36, 2.7, false, ref par), 9);
            Assert.Equal(0.81 * 0.36 * 2.6 / 16, par.spettro.Sed_gen(4.0, 0.25, 0.36, 2.7, true, ref par), 9);
        }

        [Fact]
        public void Sed_verticale_angoli_fissi()
        {
            clParametriINGV par = parametri();
            // SLV: Fv = 1.35*F0*sqrt(ag), plateau ag*Fv; corners 0.05, 0.15, 1 s.
            double plateau = 0.2 * 1.35 * 2.6 * Math.Sqrt(0.2);
            // Rising branch from ag at T = 0 to the plateau at Tb.
            Assert.Equal(0.2, par.spettro.Sed_verticale(0, 2, true, ref par), 9);
            Assert.Equal((0.2 + plateau) / 2, par.spettro.Sed_verticale(0.025, 2, true, ref par), 9);
            Assert.Equal(plateau, par.spettro.Sed_verticale(0.1, 2, true, ref par), 9);
            Assert.Equal(plateau * 0.15 / 0.5, par.spettro.Sed_verticale(0.5, 2, true, ref par), 9);
            Assert.Equal(plateau * 0.15 / 4, par.spettro.Sed_verticale(2, 2, true, ref par), 9);
            Assert.Equal(plateau, par.spettro.Sed_verticale(-1, 2, true, ref par), 9);
        }

        [Fact]
        public void PGA_e_periodo_di_ritorno_per_un_coefficiente()
        {
            clParametriINGV par = parametri();
            par.spettro.calcola_punti_spettro(ref par);
            Assert.Equal(new[] { 0.2, 475.0 }, par.spettro.get_PGA_Tr(-1, new double[] { 1, 1, 1, 1 }, 2, true, ref par, 4, 0.2));

            // Half the elastic plateau of SLV (0.624) at T1 0.2: ag*F0 = 0.26 lies between the map
            // values at 140 (0.09*2.56) and 201 years (0.11*2.58).
            double[] ridotto = par.spettro.get_PGA_Tr(-1, new[] { 1, 1, 0.5, 1 }, 2, true, ref par, 4, 0.2);
            Assert.InRange(ridotto[1], 140, 201);
            Assert.InRange(ridotto[0], 0.09, 0.11);
            var valori = par.Calcola_param_sismici_da_Tr(ridotto[1], false);
            Assert.InRange(par.spettro.Sed_gen(0.2, ridotto[0], valori["Tcstar"], valori["F0"], true, ref par), 0.307, 0.317);

            // Below 1 for the states at 50 and 30 years. SLD: 0.9 of ag*S*F0 = 0.18 lies between the
            // map values at 30 (0.05*2.5*1.2) and 50 years. SLO: half of 0.15 scales 30 years to 15.
            double[] sld = par.spettro.get_PGA_Tr(-1, new[] { 1, 0.9, 1, 1 }, 1, true, ref par, 4, 0.2);
            Assert.InRange(sld[1], 30, 50);
            Assert.InRange(sld[0], 0.05, 0.06);
            Assert.Equal(new[] { 0.025, 15 }, par.spettro.get_PGA_Tr(-1, new[] { 0.5, 1, 1, 1 }, 0, true, ref par, 4, 0.2));

            esegui(() =>
            {
                using (ChiudiMessaggi chiudi = new ChiudiMessaggi())
                {
                    clParametriINGV vuoti = parametri();
                    vuoti.MatrixParSis = new double[3, 9];
                    vuoti.spettro.calcola_punti_spettro(ref vuoti);
                    Assert.Equal(new double[] { 0, 0 }, vuoti.spettro.get_PGA_Tr(-1, new[] { 1, 1, 1, 0.5 }, 3, true, ref vuoti, 4, 0.2));
                    Assert.Single(chiudi.messaggi);
                    Assert.StartsWith("parametri spettri: Attenzione! Impossibile calcolare", chiudi.messaggi[0]);
                }
            });
        }
    }
}
