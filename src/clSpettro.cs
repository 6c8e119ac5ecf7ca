/*
 * Builds seismic response spectra for four limit states, indices 0 to 3 (labelled SLO, SLD, SLV
 * and SLC in the code), from a clParametriINGV parameter set, and evaluates spectral acceleration
 * at a given period. calcola_punti_spettro fills MatrSpettri with one row of anchor values per
 * state. Sed and Sed_gen evaluate a four-branch horizontal spectrum: rising up to Tb, flat to Tc,
 * falling as 1/T to Td and as 1/T² beyond. Sed_verticale evaluates a vertical spectrum with fixed
 * corner periods, and the *_gen helpers rebuild corner periods and the soil factor from ag, F0,
 * Tcstar and a numeric soil category. get_PGA_Tr scales a spectral value by a per-state
 * coefficient, then bisects on return period until the elastic spectrum at the structure's period
 * matches it, and returns the PGA and period found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
namespace MappeSismiche
{
    class clSpettro
    {
        /// <summary>
        /// One row per limit state (0 to 3). Columns: 0 = ag·S, 1 = Tb, 2 = Tc, 3 = Td, 4 = plateau
        /// acceleration, 5 = acceleration at Td.
        /// </summary>
        public double[,] MatrSpettri = new double[4, 6];
        public int numero = 0;
        /// <summary>
        /// Fills every row of MatrSpettri from ParCalcolo and calls ParCalcolo.calcola_Ss on each
        /// pass, so ParCalcolo.Ss is recomputed as a side effect.
        /// </summary>
        public void calcola_punti_spettro(ref clParametriINGV ParCalcolo)
        {
            // qui calcolo le accelerazioni alle pulsazioni dello spettro

            int i = 0;
            double agx = 0;
            // qfatt and etax are set only in some switch cases and carry over between passes.
            // States 0 and 1 use q = 1 with eta; states 2 and 3 use q with the eta left from pass
            // 1.
            double qfatt = 1;
            double etax = 1;

            for (i = 0; i < 4; i++)
            {
                switch (i)
                {
                    // 0: SLO, 1: sld, 2:slv, 3: slc
                    case 0:
                        // SLO
                        agx = ParCalcolo.AgSLO;
                        etax = ParCalcolo.eta;
                        break;
                    // 1 =SLD
                    case 1:
                        agx = ParCalcolo.AgSLD;
                        etax = ParCalcolo.eta;
                        break;
                    // 2=SLV
                    case 2:
                        agx = ParCalcolo.AgSLV;
                        qfatt = ParCalcolo.q;
                        break;
                    // 3=SLC
                    case 3:
                        agx = ParCalcolo.AgSLC;
                        qfatt = ParCalcolo.q;
                        break;
                    default:
                        etax = 1;
                        break; 
                }
                double Tcx = 0;
                double Tbx = 0;
                double Sartx;
                double Sa;
                double SaTd;
                double Tdx = 0;

                // Example: Cc = 1.4 and Tcstar = 0.3 give Tc = 0.42 and Tb = 0.14; ag = 0.2 gives
                // Td = 4·0.2 + 1.6 = 2.4.
                Tcx = ParCalcolo.Cc[i] * ParCalcolo.Tcstar[i];
                Tbx = Tcx / 3;
                Tdx = 4 * agx + 1.6;

                // With tipo_dati 1, each local-response value (rsl_*) that is positive replaces
                // the computed one. Zero or negative values leave the computed value in place.
                if (ParCalcolo.tipo_dati == 1)
                {
                    if (ParCalcolo.rsl_Tb[i] > 0)
                    {
                        Tbx = ParCalcolo.rsl_Tb[i];
                    }
                    if (ParCalcolo.rsl_Tc[i] > 0)
                    {
                        Tcx = ParCalcolo.rsl_Tc[i];
                    }
                    if (ParCalcolo.rsl_Td[i] > 0)
                    {
                        Tdx = ParCalcolo.rsl_Td[i];
                    }
                }
                // Called before Ss is read, so the values used for this state are the freshly
                // computed ones.
                ParCalcolo.calcola_Ss();

                Sartx = ParCalcolo.Ss[i] * ParCalcolo.St;
                // Ss holds at least eight entries. A nonzero entry at i + 4 takes precedence over
                // entry i for this state.
                if (ParCalcolo.Ss[i+4] != 0)
                {
                    Sartx = ParCalcolo.Ss[i + 4] * ParCalcolo.St;
                }

                if (ParCalcolo.tipo_dati == 1)
                {
                    // This override replaces the whole product Ss·St, so St is not applied to it.
                    if (ParCalcolo.rsl_Ss[i] > 0)
                    {
                        Sartx = ParCalcolo.rsl_Ss[i];
                    }
                }
                double F0x = ParCalcolo.F0[i];
                               
                if (ParCalcolo.tipo_dati == 1)
                {
                    if (ParCalcolo.rsl_F0[i] > 0)
                    {
                        F0x = ParCalcolo.rsl_F0[i];
                        
                    }
                }

                // Example: ag 0.2, S 1.2, eta 1, F0 2.5, q 1 give Sa = 0.6; with Tc 0.4 and Td
                // 2.4, SaTd = 0.6·0.4/2.4 = 0.1.
                Sa = agx * Sartx * etax * F0x / qfatt;
                SaTd = agx * Sartx * (etax / qfatt) * F0x * Tcx / Tdx;
                MatrSpettri[i, 0] = agx * Sartx;
                MatrSpettri[i, 1] = Tbx;
                MatrSpettri[i, 2] = Tcx;
                MatrSpettri[i, 3] = Tdx;
                MatrSpettri[i, 4] = Sa;
                MatrSpettri[i, 5] = SaTd;

            }

           

        }


        /// <summary>
        /// Returns Cc = Ccx·Tcstar^Cm for a soil category code from 2 to 5. Example: category 2
        /// with Tcstar 0.3 gives 1.1·0.3^-0.2 ≈ 1.40.
        /// </summary>
        public double Cc_gen(int CatTerr, double Tcstar)
        {
            // attenzione Tcstar in ingresso
            double Ccx, Cm;

            switch (CatTerr)
            {
                case 2:
                    Ccx = 1.1;
                    Cm = -0.2;
                    break;
                case 3:
                    Ccx = 1.05;
                    Cm = -0.33;
                    break;
                case 4:
                    Ccx = 1.25;
                    Cm = -0.5;
                    break;
                case 5: //V
                    Ccx = 1.15; //V
                    Cm = -0.4; //V
                    break;
                // Category 1 and any unknown code use Ccx 1 and exponent 0, so Cc is 1 whatever
                // Tcstar is.
                default:
                    Ccx = 1;
                    Cm = 0;
                    break;
            }
            return Ccx * Math.Pow(Tcstar, Cm);
        }
        public double Tc_gen(int CatTerr, double Tcstar)
        {
            // Tc is Cc·Tcstar, so it depends on the category as well as on Tcstar.
            return Cc_gen(CatTerr, Tcstar) * Tcstar;
        }
        public double Tb_gen(double Tcx)
        {
            return Tcx / 3;
        }
        public double Td_gen(double agg)
        {
            return 4 * agg + 1.6;
        }
        /// <summary>
        /// Soil amplification for the given category: a linear formula in F0·ag, clamped to the
        /// category's bounds.
        /// </summary>
        public double Ss_gen(double aggx, double F0x, int CatTerr)
        {
            // stabilita orizzontale
            double Ssx = 0;
            // There is no default branch, so a category code outside 1 to 5 returns 0. Example:
            // category 3, F0 2.5, ag 0.2 gives 1.7 − 0.3 = 1.4, which is inside 1 to 1.5.
            switch (CatTerr)
            {

                case 1:
                    Ssx = 1;
                    break;
                case 2:

                    Ssx = 1.4 - 0.4 * F0x * aggx;
                    if (Ssx < 1)
                    {
                        Ssx = 1;
                    }
                    if (Ssx > 1.2)
                    {
                        Ssx = 1.2;
                    }
                    break;
                case 3:

                    Ssx = 1.7 - 0.6 * F0x * aggx;
                    if (Ssx < 1)
                    {
                        Ssx = 1;
                    }
                    if (Ssx > 1.5)
                    {
                        Ssx = 1.5;
                    }
                    break;

                case 4:

                    Ssx = 2.4 - 1.5 * F0x * aggx;
                    if (Ssx < 0.9)
                    {
                        Ssx = 0.9;
                    }
                    if (Ssx > 1.8)
                    {
                        Ssx = 1.8;
                    }
                    break;
                case 5:

                    Ssx = 2 - 1.1 * F0x * aggx;
                    if (Ssx < 1)
                    {
                        Ssx = 1;
                    }
                    if (Ssx > 1.6)
                    {
                        Ssx = 1.6;
                    }
                    break;
            }
            return Ssx;

        }
        /// <summary>
        /// Evaluates the horizontal spectrum at period T from raw ag, Tcstar and F0. Corner periods
        /// and Ss are rebuilt by the *_gen helpers; category, eta, St and q come from ParCalcolo.
        /// </summary>
        public double Sed_gen(double T, double agg, double Tcstar, double F0, bool elastico, ref clParametriINGV ParCalcolo)
        {

            double Tc, Tb, Td, Ss, St, Sartx, qfatt;
            double Sed = 0;
            int CatTerr;
            double eta;
            CatTerr = ParCalcolo.CatTerr;
            eta = ParCalcolo.eta;
            Tc = Tc_gen(CatTerr, Tcstar);
            Tb = Tb_gen(Tc);
            Td = Td_gen(agg);
            Ss = Ss_gen(agg, F0, CatTerr);
            St = ParCalcolo.St;
            Sartx = Ss * St;
            qfatt = ParCalcolo.q;
            // In the elastic case q is forced to 1 and eta from ParCalcolo is kept.
            if (elastico == true) qfatt = 1;
            if (elastico == false)
            {
                if (qfatt < 1)
                {
                    MessageBox.Show("Attenzione! q<1"); return 0;
                }
                // In the design case eta becomes 1/q, so Adim = ag·S·F0/q. A q below 1 shows a
                // warning and returns 0.
                eta = 1 / qfatt;
            }

            double Adim;
            Adim = agg * Sartx * eta * F0;
            // At T = 0 this branch gives Adim/(eta·F0) = ag·S in both cases. Example: ag 0.2 and S
            // 1.2 give 0.24.
            if (T <= Tb) Sed = Adim * (T / Tb + 1 / (eta * F0) * (1 - T / Tb));
            if (T > Tb && T <= Tc) Sed = Adim;
            if (T > Tc && T <= Td) Sed = Adim * Tc / T;
            if (T > Td) Sed = Adim * Tc * Td / (T * T);
            // The design value never drops below 0.2·ag.
            if (elastico == false) Sed = Math.Max(Sed, 0.2 * agg);
            return Sed;

        }
        /// <summary>
        /// Evaluates the horizontal spectrum of limit state nspettro at period T. ag, Ss, corner
        /// periods, F0, St, q and eta all come from ParCalcolo.
        /// </summary>
        public double Sed(double T, int nspettro, bool elastico, ref clParametriINGV ParCalcolo)
        {
            double qfatt;
            double Sed = 0;
            double agg, Tb, Tc, Td, F0Cc, St, Ss, Sartx;
            double eta;

            agg = MatrSpettri[nspettro, 0];
            Tb = MatrSpettri[nspettro, 1];
            Tc = MatrSpettri[nspettro, 2];
            Td = MatrSpettri[nspettro, 3];
            F0Cc = ParCalcolo.F0[nspettro];
            
            eta = ParCalcolo.eta;

            // States 0 and 1, including any index outside 1 to 3, are always evaluated as elastic,
            // whatever the caller passes.
            switch (nspettro)
            {
                // 0: SLO, 1: sld, 2:slv, 3: slc
                case 1:
                    agg = ParCalcolo.AgSLD;
                    elastico = true; 
                    break;
                case 2:
                    agg = ParCalcolo.AgSLV;
                    break;
                case 3:
                    agg = ParCalcolo.AgSLC;
                    break;
                default:
                    agg = ParCalcolo.AgSLO;
                    elastico = true;
                    break;  
            }
            Ss = ParCalcolo.Ss[nspettro];
            // A positive entry at nspettro + 4 replaces the base soil factor.
            if (ParCalcolo.Ss[nspettro+4]>0) { Ss = ParCalcolo.Ss[nspettro + 4]; }
            
            St = ParCalcolo.St;
            Sartx = Ss * St;
            // Corner periods are taken from ParCalcolo's Tb, Td and Tc arrays.
            Tb = ParCalcolo.Tb[nspettro];
            Td = ParCalcolo.Td[nspettro];
            Tc = ParCalcolo.Tc[nspettro];
            qfatt = ParCalcolo.q;
            if (elastico == true) qfatt = 1;
            if (elastico == false)
            {
                if (qfatt < 1)
                {
                    MessageBox.Show("Attenzione! q<1"); return 0;
                }
                eta = 1 / qfatt;
            }

            double Adim;
            Adim = agg * Sartx * eta * F0Cc;
            if (T <= Tb) Sed = Adim * (T / Tb + 1 / (eta * F0Cc) * (1 - T / Tb));
            if (T > Tb && T <= Tc) Sed = Adim;
            if (T > Tc && T <= Td) Sed = Adim * Tc / T;
            if (T > Td) Sed = Adim * Tc * Td / (T * T);
            // The 0.2·ag floor applies only to index 3, and only in the design case.
            if (elastico == false && nspettro>2) Sed = Math.Max(Sed, 0.2 * agg);
            return Sed;
        }
        /// <summary>
        /// Evaluates the vertical spectrum of limit state nspettro at period T. Here q is fixed at
        /// 1 and soil factors at 1, and the amplification 1.35·F0·√ag replaces F0.
        /// </summary>
        public double Sed_verticale(double T, int nspettro, bool elastico, ref clParametriINGV ParCalcolo)
        {
            //  Stessi sottointesi del caso orizzontale.....
        
            double qfatt;
            double Sed = 0;
            double agg, Tb, Tc, Td, F0Cc;
            double eta;
            
            agg = MatrSpettri[nspettro, 0];
            // The corner periods are fixed at 0.05, 0.15 and 1 s, independent of the state.
            Tb = 0.05;
            Tc = 0.15;
            Td = 1;
            F0Cc = ParCalcolo.F0[nspettro];
            eta = ParCalcolo.eta;

            switch (nspettro)
            {
                // 0: SLO, 1: sld, 2:slv, 3: slc
                case 1:
                    agg = ParCalcolo.AgSLD;
                     elastico = true; 
                    break;
                case 2:
                    
                   
                    agg = ParCalcolo.AgSLV;
                   
                    break;
                case 3:
                  
                    agg = ParCalcolo.AgSLC;
                 
                    break;
                default:

                    agg = ParCalcolo.AgSLO;
                     elastico = true; 
                    break;
            }

            
            // Example: F0 2.5 and ag 0.16 give 1.35·2.5·0.4 = 1.35; with eta 1, Adim = 0.16·1.35 =
            // 0.216.
            double SsCc = 1.35 * F0Cc * Math.Pow(agg, 0.5);
            double St = 1;
            double Adim;
            double Ss = 1;

            Adim = agg * (Ss * St) * eta * SsCc;

            qfatt = 1;
            if (elastico == false)
            {
                if (qfatt < 1)
                {
                    MessageBox.Show("Attenzione! q<1"); return 0;
                }
                eta = 1 / qfatt;
            }

            // A negative T returns the plateau value directly.
            if (T < 0)
            {
                Sed = Adim;
            }
            else
            {
                if (T <= Tb) Sed = Adim * (T / Tb + 1 / (eta * SsCc) * (1 - T / Tb));
                if (T > Tb && T <= Tc) Sed = Adim;
                if (T > Tc && T <= Td) Sed = Adim * Tc / T;
                if (T > Td) Sed = Adim * Tc * Td / (T * T);
            }

            return Sed;
        }
        /// <summary>
        /// Returns {PGA, return period}. With no usable scaling coefficient these are the state's
        /// own ag and Tr; otherwise they are found by bisection over the return period. Many
        /// invalid inputs return {0, 0}.
        /// </summary>
        public double[] get_PGA_Tr(double Sedx, double[] arr_coeff_sic_sism, int nspettro, bool elastico, ref clParametriINGV Parcalcolo, double q, double T1_struttura)
        {
            double[] resx = new double[2];

            // Only indices 0 to 3 are accepted; any other value returns zeros.
            if (nspettro < 0 || nspettro > 3)
            {
                return resx;
            }
            double T1;
            T1 = T1_struttura;
            // A negative T1_struttura falls back to Parcalcolo.T1. A negative result returns
            // zeros, and periods above 4 s are capped at 4.
            if (T1 < 0) { T1 = Parcalcolo.T1; }
            if (T1 < 0) { return resx; }
            if (T1 > 4) { T1 = 4; }
            // A nonpositive Sedx is rejected when no coefficient can apply.
            if (arr_coeff_sic_sism == null && Sedx <= 0)
            {
                return resx;
            }
           if (arr_coeff_sic_sism != null && arr_coeff_sic_sism.Length< 4 && Sedx <= 0)
            {
                return resx;
            }
            double Sedxx=Sedx;
            // A negative Sedx is replaced by the elastic spectral value at T1. A zero Sedx passes
            // through, and after scaling it leads to the {0, 0} return.
            if (Sedx < 0)
            {
                Sedxx = Sed(T1, nspettro, true, ref Parcalcolo);
            }

            double agg = 0;
            if (nspettro == 0) { agg = Parcalcolo.AgSLO; }
            if (nspettro == 1)
            {
                agg = Parcalcolo.AgSLD;

            }
            if (nspettro == 2) { agg = Parcalcolo.AgSLV; }
            if (nspettro == 3) { agg = Parcalcolo.AgSLC; }
            double Tr_stato = 0;
            if (nspettro >= 0 && nspettro < 4)
            {
                // The second result slot holds the return period of this limit state.
                Tr_stato = Parcalcolo.Tr[nspettro];
            }
            // With a null or short coefficient array, or a coefficient of exactly 1, no search is
            // run.
            if (arr_coeff_sic_sism == null)
            {
                return new double[] {agg,Tr_stato};
            }
            if ( arr_coeff_sic_sism.Length < 4)
            {
                return new double[] { agg, Tr_stato };
            }
          double coeffx = arr_coeff_sic_sism[nspettro];
            if (coeffx == 1)
            {
                return new double[] { agg, Tr_stato };
            }
                // The target is the spectral value scaled by this state's coefficient.
                Sedxx *= arr_coeff_sic_sism[nspettro];
            if (Sedxx <= 0)
            {
                return new double[] { 0,0 };
            }
                double Tcstar = Parcalcolo.Tcstar[nspettro];
                double F0 = Parcalcolo.F0[nspettro];
                double spettro_Trx = 0;

                double Tr_Test;
                double Tr_Sup;
                double Tr_Low;
                double Tr_Inf = 30;
                // The search is bounded to return periods from 30 to 2475 and starts 50 years from
                // the state's Tr.
                double Test_Sup = 2475, Delta_Tr = 50;
                int max_loops = 100, interno_loop = 0;
                double PGA0;
                double SpettroTr = 0;
                double Delta_PGA = 0.005, span;
                spettro_Trx = Parcalcolo.Tr[nspettro];
                // Example: with Tr = 50 and a coefficient of at least 1, the first test is 100. If
                // the spectrum there is below the target, the next test is 0.5·(100 + 2475) =
                // 1287.5.
                Tr_Test = spettro_Trx + Delta_Tr;
                Tr_Low = Tr_Test;
                Tr_Sup = Test_Sup;
            // A coefficient below 1 needs a shorter return period: search between 30 and Tr-50,
            // or from halfway between 30 and Tr when Tr-50 is not above 30.
            // Otherwise search between Tr+50 and 2475.
            if (coeffx<1)
            {
                Tr_Test = spettro_Trx - Delta_Tr;
                Tr_Low = Tr_Inf;
                Tr_Sup = Tr_Test;
                if (Tr_Test <= Tr_Inf) { Tr_Sup = spettro_Trx; Tr_Test = 0.5 * (Tr_Inf + spettro_Trx); }
                }
              
                
                PGA0 = 0;
                
                // Search queries run on a separate clParametriINGV built from the XML that
                // Parcalcolo writes, not on Parcalcolo itself.
                clParametriINGV ParCalcoloXX = new clParametriINGV();
                XmlDocument XMLDocID = new XmlDocument();
                ParCalcoloXX.xml_read(Parcalcolo.xml_write(ref XMLDocID));
                // A zero MatrixParSis[0, 0] is taken to mean the map data are not loaded: a
                // warning is shown and zeros are returned.
                if (Parcalcolo.MatrixParSis[0, 0]==0)
                {
                         MessageBox.Show("Attenzione! Impossibile calcolare i valori dello spettro:\n dati mappe sismiche non caricati.\n\n"+ "Accedere alla gestione delle 'mappe sismiche INGV' per caricare i dati", "parametri spettri", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return new double[] {0,0 };
                }
                    // This PGA is the result when the loop does not run, for example when Tr + 50
                    // is at least 2475.
                    PGA0 = ParCalcoloXX.Calcola_param_sismici_da_Tr(Tr_Test, false)["agg"];

                // Bisection on return period: a spectral value above the target moves the upper
                // bound down, otherwise the lower bound up. It stops when within 0.005 of the
                // target, after 100 iterations, or when the test period leaves the range 30
                // to 2475 (30 included).
                while (Tr_Test >= Tr_Inf && Tr_Test < Test_Sup)
                {

                    interno_loop++;
                    if (interno_loop > max_loops)
                    {

                        break;
                    }

                    Dictionary<string, double> trycalc = ParCalcoloXX.Calcola_param_sismici_da_Tr(Tr_Test, false);
               
                     PGA0 = trycalc["agg"];
                    Tcstar = trycalc["Tcstar"];
                    F0 = trycalc["F0"];

                    // The spectrum is always elastic here. Soil category, eta and St are read from
                    // the original Parcalcolo.
                    SpettroTr = Sed_gen(T1, PGA0, Tcstar, F0, true, ref Parcalcolo);

                    // A nonpositive spectral value ends the search with zeros.
                    if (SpettroTr <= 0)
                    {
                        return new double[2];
                    }

                    span = Math.Abs(SpettroTr - Sedxx);
                    if (span <= Delta_PGA) break;
                // A larger return period gives a larger spectral value, so exceeding the target
                // means the period must come down.
                if ( SpettroTr > Sedxx)
                {
                    Tr_Sup = Tr_Test;
                }
                else
                {
                    Tr_Low = Tr_Test;
                }


                Tr_Test = 0.5 * (Tr_Sup + Tr_Low);
                }
                // If the search ended at or below 30 years and the spectrum still exceeds the
                // target, the period is scaled down linearly and floored at 10, and the PGA is
                // taken at that period. Example: target 0.1, spectrum 0.2 gives 30*0.5 = 15.
                if (Tr_Test <= Tr_Inf && Sedxx < SpettroTr) {
                    Tr_Test = Tr_Inf * Sedxx / SpettroTr;
                    Tr_Test = Math.Max(10, Tr_Test);
                    PGA0 = ParCalcoloXX.Calcola_param_sismici_da_Tr(Tr_Test, false)["agg"];
                }
                
                // The period is stored together with the PGA of the last query made at it.
                spettro_Trx = Tr_Test;
                resx[1] = spettro_Trx;
                   resx[0] = PGA0;
            
            return resx;
        }
    }
}
