/*
 * Holds the seismic site and design parameters for four limit states, indexed 0 to 3 in the order
 * the AgSLO, AgSLD, AgSLV and AgSLC fields are paired with them, and derives spectrum values from
 * those fields on demand. Cc, Tc, Tb, Td, Tr, T1 and mid recompute on every read and chain into
 * each other: Tb reads Tc, Tc reads Cc, mid reads T1 and Tc, and T1 can read Tb and Tc. Ss, by
 * contrast, is a plain array that changes only when calcola_Ss runs or xml_read loads it. When
 * tipo_dati is 1, positive entries in the rsl_ arrays replace the computed values index by index.
 * Calcola_param_sismici_da_Tr looks up or interpolates ag, F0 and Tcstar from the MatrixParSis
 * grid for one return period, and xml_write and xml_read move the state to and from a single XML
 * element.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace MappeSismiche
{
    /// <summary>
    /// Each derived property here either has an empty setter that discards the assigned value, or a
    /// setter that only stores into an underscore field. Apart from Tr, no getter reads that field
    /// back, so assigning Tb, Tc or Td does not change what later reads return. Tr's getter writes
    /// into the _Tr array, so an array assigned through its setter is overwritten in place on the
    /// next read.
    /// </summary>
    class clParametriINGV
    {
        public Double latitudine = 41.9102251;
        public Double longitudine = 12.4470326;

        /// <summary>
        /// These are the ground accelerations per limit state. calcola_Ss pairs AgSLO to AgSLC with
        /// F0 indices 0 to 3, and the Td getter uses 4*ag + 1.6, so AgSLV = 0.091 gives Td[2] =
        /// 1.964.
        /// </summary>
        public Double AgSLO = 0.039;
        public Double AgSLD = 0.047;
        public Double AgSLV = 0.091;
        public Double AgSLC = 0.108;
        /// <summary>
        /// Every call to Calcola_param_sismici_da_Tr that passes its row check overwrites this with
        /// row 0, column 8 of MatrixParSis.
        /// </summary>
        public Double Agmax = 1.0;
        /// <summary>
        /// Cc and Tc read these per-index values. xml_read accepts a saved array only when it has
        /// exactly four entries, and otherwise falls back to all zeros.
        /// </summary>
        public double[] Tcstar = new double[] { 0.25, 0.27, 0.32, 0.34 };

        // Spettro 
        public double[] F0 = new double[] { 2.54, 2.54, 2.72, 2.77 };
        /// <summary>
        /// There are eight slots, but calcola_Ss writes only indices 0 to 3. xml_read accepts a
        /// saved array only when it holds exactly eight values, and otherwise zeroes all eight.
        /// </summary>
        public double[] Ss = new double[8];
        public double[] St_arrVal = new double[]{ 1, 1.2, 1.2, 1.4};
        /// <summary>
        /// xml_read loads this without any length check, so its length follows whatever the file
        /// holds.
        /// </summary>
        public int[] Stati_limite_attiva = new int[] { 0, 1, 1, 0 };

        /// <summary>
        /// With the defaults these evaluate to 0.05/15 ≈ 0.00333 and 0.05/10 = 0.005, and the last
        /// two entries are zero.
        /// </summary>
        public double[] Spostam_relativi = new double[] {0.05/(2.0*5.0*1.5), 0.05/(2.0*5.0), 0,0 };
        public int[] spostam_relativi_opt_rigidezza = new int[] { 1,1,1};

        public clSpettro spettro = new clSpettro();

        // Proprietà rsl
        // dati rilevati
        public double[] rsl_F0 = new double[4];
        public double[] rsl_Tcstar = new double[4];
        /// <summary>
        /// When tipo_dati is 1, each strictly positive entry replaces the computed Tb, Tc, Td or Ss
        /// at the same index. A zero or negative entry leaves the computed value in place.
        /// </summary>
        public double[] rsl_Tb = new double[4];
        public double[] rsl_Tc = new double[4];
        public double[] rsl_Td = new double[4];
        public double[] rsl_Ss = new double[4];

        /// <summary>
        /// The Tb, Tc and Td getters bind these to the very array they return, so they hold the
        /// last value read, overrides included. xml_write saves them as they stand.
        /// </summary>
        public double[] _Tb = new double[4];
        public double[] _Tc = new double[4];
        public double[] _Td = new double[4];

        // parametri di progetto
        public double St = 1.0;
        public double I = 1.0;
        public double q0 = 5.0;
        /// <summary>
        /// mid starts from q and caps its result at 5q-4, so q = 5 gives a cap of 21.
        /// </summary>
        public double q = 5.0;
        public double kr = 0.8;
        public int regH = 1;            // regolare generale
        public double Xi = 5.0;           // Fattore di smorzamento viscoso
        public double T1_c1 = 0.05;	// coefficiente per calcolo periodo 1
        /// <summary>
        /// Vr multiplies this by cu.
        /// </summary>
        public int Vn = 50; // Vita Nominale [50, 100, 200]
        /// <summary>
        /// cu maps 1 to 0.7, 3 to 1.5 and 4 to 2.0, and every other value, including 0 and 2, to
        /// 1.0.
        /// </summary>
        public int Cluso = 2; //Classe d'uso [0,1,2,3,4] -> 0 Edifici agricoli
        /// <summary>
        /// These exceedance probabilities feed the Tr getter. With Vr = 50 they give 30, 50, 475
        /// and 975 years, which match columns 0, 1, 6 and 7 of MatrixParSis.
        /// </summary>
        public double[] Pvr = { 0.81, 0.63, 0.1, 0.05 };

        /// <summary>
        /// The Tr getter fills this array in place and returns the array itself. A caller that
        /// edits the returned values therefore edits _Tr as well, until the next read.
        /// </summary>
        public double[] _Tr = new double[4];
        /// <summary>
        /// Any positive entry is used directly as the return period for that index, skipping both
        /// the formula and the 30-year floor.
        /// </summary>
        public double[] Tr_espl = new double[4];
        
        // altro
        public Double T1rif = -1.0;                                     //  -1:T1_c1*H^0.75 ; -2:0.1*N*H
        /// <summary>
        /// xml_read resizes this to the file's row and column counts. Calcola_param_sismici_da_Tr
        /// checks only that there are at least three rows.
        /// </summary>
        public Double[,] MatrixParSis = new Double[3, 9];               // [riga0=ag; riga1=F0; riga2=Tcstar; Cols in funzione di Tr:30, 50,72, 101, 140, 201, 475, 975, 2475]
        /// <summary>
        /// calcola_Ss and Cc read this. Only values 2 to 5 have their own coefficients.
        /// </summary>
        public int CatTerr = 2;	// Categoria Topografica
        public double[,] MatrCombinazioni = new Double[1, 1];
        public double[,] MatrGammaCarichi = new Double[,]{      // row0 -> gamma_q ; row1 -> gamma_qE 
            { 1.3, 1.5, 1.5},
            { 1.0,1.0,1.0 }
        };

        // Determinazione dei Coefficienti Sismici:
        public void calcola_Ss()
        {
            // Ct starts at 1 for every index and is always overwritten by the clamp below. _F0 is
            // a copy, so an rsl_F0 override affects only this calculation and leaves the F0 field
            // untouched.
            double[] Ct = new double[] { 1, 1, 1, 1};
            double[] Ss_parz = new double[] { 1, 1, 1, 1 };
            double Ss_min = 1, Ss_max = 1;
            double[] _F0 = new double[4];
            for (int i = 0; i < 4; i++) _F0[i] = F0[i];
            // Only strictly positive rsl_F0 values take over, so a stored zero means the F0 field
            // value is used for that index.
            if (tipo_dati == 1)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (rsl_F0[i] > 0) _F0[i] = rsl_F0[i];
                }
            }
            // Each terrain category uses a - b*F0*ag with its own a, b and bounds. With the
            // category 2 defaults, 1.4 - 0.4*2.54*0.039 = 1.360, which is capped at 1.2. A large
            // product such as F0*ag = 1.25 gives 0.9, which is raised to 1.
            switch (CatTerr)
            {
                case 2:
                    Ss_parz[0] = 1.4 - 0.4 * _F0[0] * AgSLO;
                    Ss_parz[1] = 1.4 - 0.4 * _F0[1] * AgSLD;
                    Ss_parz[2] = 1.4 - 0.4 * _F0[2] * AgSLV;
                    Ss_parz[3] = 1.4 - 0.4 * _F0[3] * AgSLC;
                    Ss_min = 1;
                    Ss_max = 1.2;
                    break;
                case 3:
                    Ss_parz[0] = 1.7 - 0.6 * _F0[0] * AgSLO;
                    Ss_parz[1] = 1.7 - 0.6 * _F0[1] * AgSLD;
                    Ss_parz[2] = 1.7 - 0.6 * _F0[2] * AgSLV;
                    Ss_parz[3] = 1.7 - 0.6 * _F0[3] * AgSLC;
                    Ss_min = 1;
                    Ss_max = 1.5;
                    break;
                case 4:
                    // For SLC with the defaults, 2.4 - 1.5*2.77*0.108 = 1.951, which is capped at
                    // 1.8. This is the only category whose lower bound, 0.9, is below 1.
                    Ss_parz[0] = 2.4 - 1.5 * _F0[0] * AgSLO;
                    Ss_parz[1] = 2.4 - 1.5 * _F0[1] * AgSLD;
                    Ss_parz[2] = 2.4 - 1.5 * _F0[2] * AgSLV;
                    Ss_parz[3] = 2.4 - 1.5 * _F0[3] * AgSLC;
                    Ss_min = 0.9;
                    Ss_max = 1.8;
                    break;
                case 5:
                    Ss_parz[0] = 2.0 - 1.1 * _F0[0] * AgSLO;
                    Ss_parz[1] = 2.0 - 1.1 * _F0[1] * AgSLD;
                    Ss_parz[2] = 2.0 - 1.1 * _F0[2] * AgSLV;
                    Ss_parz[3] = 2.0 - 1.1 * _F0[3] * AgSLC;
                    Ss_min = 1;
                    Ss_max = 1.6;
                    break;
                // For any CatTerr outside 2 to 5, Ss_parz, Ss_min and Ss_max all stay at 1, so
                // every Ss becomes 1.
                default:
                    break;
            }
            // Ss is clamped between the category's bounds Ss_min and Ss_max. Example: category 3
            // with F0 = 2.72 and ag = 0.091 gives 1.7 - 0.6*0.2475 = 1.55, which is then capped
            // at 1.5.
            Ct[0] = Math.Max(Ss_min, Ss_parz[0]);
            Ct[0] = Math.Min(Ss_max, Ct[0]);
            Ct[1] = Math.Max(Ss_min, Ss_parz[1]);
            Ct[1] = Math.Min(Ss_max, Ct[1]);
            Ct[2] = Math.Max(Ss_min, Ss_parz[2]);
            Ct[2] = Math.Min(Ss_max, Ct[2]);
            Ct[3] = Math.Max(Ss_min, Ss_parz[3]);
            Ct[3] = Math.Min(Ss_max, Ct[3]);

            // Only the first four of the eight slots are written. Slots 4 to 7 keep whatever they
            // held, for example values loaded by xml_read.
            Ss[0] = Ct[0];
            Ss[1] = Ct[1];
            Ss[2] = Ct[2];
            Ss[3] = Ct[3];

            // This override runs after the clamp, so a positive rsl_Ss value is used even when it
            // lies outside Ss_min to Ss_max.
            if (tipo_dati == 1)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (rsl_Ss[i] > 0) Ss[i] = rsl_Ss[i];
                }
            }
        }
        /// <summary>
        /// Each read recomputes c*Tcstar^e from the CatTerr constants, and the setter discards its
        /// value. For category 2 and Tcstar[0] = 0.25, 0.25^-0.2 = 1.320, and times 1.10 that gives
        /// 1.452. Only the Tcstar field is used, not rsl_Tcstar.
        /// </summary>
        public double[] Cc
        {
            get
            {
                double[] rslt = new double[] { 1, 1, 1, 1 };
                double _c, e;
                switch (CatTerr)
                {
                    case 2:
                        _c = 1.10;
                        e = -0.2;
                        break;
                    case 3:
                        _c = 1.05;
                        e = -0.33;
                        break;
                    case 4:
                        _c = 1.25;
                        e = -0.50;
                        break;
                    case 5:
                        _c = 1.15;
                        e = -0.40;
                        break;
                    // With c = 1 and e = 0, every entry is 1, because any Tcstar raised to the
                    // power 0 is 1, zero included.
                    default:
                        _c = 1.0;
                        e = 0.0;
                        break;
                }
                rslt[0] = _c * Math.Pow(Tcstar[0], e);
                rslt[1] = _c * Math.Pow(Tcstar[1], e);
                rslt[2] = _c * Math.Pow(Tcstar[2], e);
                rslt[3] = _c * Math.Pow(Tcstar[3], e);
                return rslt;
            }
            set { }
        }
        /// <summary>
        /// Tc is Cc*Tcstar per index, so category 2 with Tcstar[0] = 0.25 gives 1.452*0.25 = 0.363.
        /// Each of the four element expressions reads Cc again, so a single read builds four Cc
        /// arrays.
        /// </summary>
        public double[] Tc{
            get{
                // Calcolo da Categoria Topografica
                double[] rslt = new double[] { Cc[0]*Tcstar[0], Cc[1] * Tcstar[1], Cc[2] * Tcstar[2], Cc[3] * Tcstar[3] };
                // _Tc now refers to the same array as rslt, so the override loop below changes _Tc
                // too. After a read with tipo_dati = 1, _Tc holds the overridden values rather
                // than the pure formula.
                _Tc = rslt;

                // Calcolo a da dati rilevati
                if (tipo_dati == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (rsl_Tc[i] > 0)
                            rslt[i] = rsl_Tc[i];
                    }
                }
                return rslt;
            }
            set
            {
                // This only stores into _Tc, which the getter never reads, so an assigned value
                // does not change later reads of Tc.
                _Tc = value;
            }
        }
        public double[] Tb
        {
            // Tb is built from the Tc property, including any rsl_Tc overrides, so a measured Tc
            // also moves Tb; Tc[0] = 0.363 gives Tb[0] = 0.121. Each of the four Tc reads
            // recomputes Tc and rebinds _Tc.
            get
            {
                // Calcolo da Categoria Topografica
                double[] rslt = new double[] { Tc[0] / 3, Tc[1] / 3, Tc[2]  / 3, Tc[3]  / 3};
                // As in Tc, _Tb shares this array with rslt, so rsl_Tb overrides also land in _Tb.
                _Tb = rslt;

                // Calcolo a da dati rilevati
                if (tipo_dati == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (rsl_Tb[i] > 0)
                            rslt[i] = rsl_Tb[i];
                    }
                }
                return rslt;
            }
            set
            {
                _Tb = value;
            }
        }
        public double[] Td
        {
            // Td depends only on the Ag fields, not on CatTerr or F0. AgSLO = 0.039 gives 4*0.039
            // + 1.6 = 1.756.
            get
            {
                // Calcolo 
                double[] rslt = new double[] {
                    4.0*AgSLO + 1.6, 
                    4.0*AgSLD + 1.6, 
                    4.0*AgSLV + 1.6, 
                    4.0*AgSLC + 1.6 };
                // The array is shared with rslt as in Tc, so rsl_Td overrides reach _Td.
                _Td = rslt;

                // Calcolo a da dati rilevati
                if (tipo_dati == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (rsl_Td[i] > 0)
                            rslt[i] = rsl_Td[i];
                    }
                }
                return rslt;
            }
            set
            {
                _Td = value;
            }
        }
        /// <summary>
        /// This is sqrt(10/(5+Xi)): Xi = 5 gives exactly 1 and Xi = 10 gives 0.816. Xi = -5 makes
        /// the quotient infinite, any Xi below -5 yields NaN, and the setter discards its value.
        /// </summary>
        public Double eta {
            get{
                return Math.Pow(10 / (5 + Xi), 0.5);
            }
            set { }
        }
        public Double cu
        {
            get
            {
                // The three tests are independent ifs, and at most one can match. Cluso values
                // other than 1, 3 and 4 keep 1.0.
                Double rslt = 1.0;
                if (Cluso == 1) rslt = 0.7;
                if (Cluso == 3) rslt = 1.5;
                if (Cluso == 4) rslt = 2.0;
                return rslt;
            }
            set { }
        }
        /// <summary>
        /// mid uses the index 3 corner period Tc[3] together with T1. For T1 at or above Tc[3] the
        /// result is q, and below it the result is 1 + (q-1)*Tc[3]/T1. With the defaults, CatTerr
        /// 2, T1rif = -1 and H = 10, Tc[3] = 0.464 and T1 = 0.281, so the result is 1 + 4*1.650 =
        /// 7.60, under the cap of 21.
        /// </summary>
        public Double mid
        {
            get
            {
                Double rslt = 1;
                if (T1 >= Tc[3]) rslt = q;
                else rslt = 1.0 +(q-1.0) * Tc[3] / T1;
                // The cap also covers T1 = 0: with q above 1 the division gives infinity, and
                // Math.Min then returns 5q-4.
                rslt = Math.Min(rslt, 5*q-4);
                return rslt;
            }
            set { }
        }
        public Double Vr
        {
            get
            {
                // Vr is Vn times cu, for example 50*1.5 = 75 for Cluso 3. The Tr getter uses Vrmod
                // instead whenever Vrmod is positive.
                return Vn * cu;
            }
            set { }
        }
        public double[] Tr
        {
            get
            {
                Double _Vr = Vr;
                if (Vrmod>0) _Vr = Vrmod;
                for (int i = 0; i < 4; i++)
                {
                    // The return period is -Vr/ln(1-Pvr), rounded to whole years. With Vr = 50 and
                    // Pvr[2] = 0.1, ln(0.9) = -0.1054 and 50/0.1054 = 474.6, which rounds to 475.
                    _Tr[i] = Math.Round(-_Vr / Math.Log(1 - Pvr[i]),0);
                    // The floor also catches degenerate inputs. Pvr = 0 gives minus infinity,
                    // while Pvr = 1 and Vr = 0 both give 0, and all three end at 30.
                    if (_Tr[i] < 30) _Tr[i] = 30;
                    // Tr_espl is checked after the floor, so an explicit value below 30, such as
                    // 20, is kept.
                    if (Tr_espl[i]>0) _Tr[i] = Tr_espl[i];
                }
                return _Tr;
            }
            set
            {
                _Tr = value;
            }
        }

        public Double Tr_calcola_da_PGA_NOOOOO(Double Pga, int iSL)
        {
            Double rslt = 0;

            if (Pga <= 0) return 0;
            if (MatrixParSis[0,0] == 0) return 0;

            return rslt;
        }

        /// <summary>
        /// Builds a fresh dictionary for one return period. Only agg, F0 and Tcstar are filled from
        /// MatrixParSis, and the Tb, Tc and Td keys are returned as 0. The locals F0, Tcstar, Tb,
        /// Tc and Td shadow the class members of the same names, so this method never touches those
        /// arrays or properties.
        /// </summary>
        public Dictionary<string, Double> Calcola_param_sismici_da_Tr(Double Tr, bool limit_30)
        {

            Dictionary<string, Double> rslt = new Dictionary<string, Double>();

            Double agg = 0;
            Double F0 = 0;
            Double Tcstar = 0;
            Double Tb = 0;
            Double Tc = 0;
            Double Td = 0;

            rslt.Add("agg", agg);
            rslt.Add("F0", F0);
            rslt.Add("Tcstar", Tcstar);
            rslt.Add("Tb", Tb);
            rslt.Add("Tc", Tc);
            rslt.Add("Td", Td);

            // With no matrix, or fewer than three rows, all six keys come back as 0 and Agmax is
            // left alone.
            if (MatrixParSis == null) return rslt;
            if (MatrixParSis.GetLength(0) < 3) return rslt;

            // Any Tr up to 30, zero and negative values included, starts from column 0.
            if (Tr <= 30)
            {
                agg = MatrixParSis[0, 0];
                F0 = MatrixParSis[1, 0];
                Tcstar = MatrixParSis[2, 0];
            }
            if (Tr <= 30 && !limit_30)
            {
                // Tr itself is reassigned here, so the exact-match tests below see the clamped
                // value. That value lies between 10 and 30 and matches none of them.
                if(Tr<10) Tr = 10;
                // Below 30 years the grid values are scaled linearly toward zero, with Tr clamped
                // at 10. Example: Tr = 20 gives a factor of 20/30 = 0.667. With limit_30
                // true, the column-0 values are kept unchanged for any Tr up to 30.
                agg = agg * Tr / 30.0;
                F0 = F0 * Tr / 30.0;
                Tcstar = Tcstar * Tr / 30.0;
            }
            // An exact node value takes a whole column without interpolation. A rounded value such
            // as 50 matches, while 50.4 falls into the 50 to 72 interpolation below.
            if (Tr == 50)
            {
                agg = MatrixParSis[0, 1];
                F0 = MatrixParSis[1, 1];
                Tcstar = MatrixParSis[2, 1];
            }
            if (Tr == 72)
            {
                agg = MatrixParSis[0, 2];
                F0 = MatrixParSis[1, 2];
                Tcstar = MatrixParSis[2, 2];
            }
            if (Tr == 101)
            {
                agg = MatrixParSis[0, 3];
                F0 = MatrixParSis[1, 3];
                Tcstar = MatrixParSis[2, 3];
            }
            if (Tr == 140)
            {
                agg = MatrixParSis[0, 4];
                F0 = MatrixParSis[1, 4];
                Tcstar = MatrixParSis[2, 4];
            }
            if (Tr == 201)
            {
                agg = MatrixParSis[0, 5];
                F0 = MatrixParSis[1, 5];
                Tcstar = MatrixParSis[2, 5];
            }
            if (Tr == 475)
            {
                agg = MatrixParSis[0, 6];
                F0 = MatrixParSis[1, 6];
                Tcstar = MatrixParSis[2, 6];
            }
            if (Tr == 975)
            {
                agg = MatrixParSis[0, 7];
                F0 = MatrixParSis[1, 7];
                Tcstar = MatrixParSis[2, 7];
            }
            // At or beyond 2475 years, column 8 is used as it is, without extrapolation.
            if (Tr >= 2475)
            {
                agg = MatrixParSis[0, 8];
                F0 = MatrixParSis[1, 8];
                Tcstar = MatrixParSis[2, 8];
            }
            // This side effect runs whatever Tr is, and it reads column 8 even when Tr is small.
            Agmax = MatrixParSis[0, 8];

            Double Vsup, Tri, Triu;
            int i, ii;

            // Between two nodes, the column pair (i, ii) and its node periods (Tri, Triu) go to
            // clFunctionsGen.interpola_param_sismici, once for each of the three rows. Together
            // with the exact matches above, these open intervals cover every Tr above 30. For
            // example, Tr = 100 falls in the 72 to 101 block and uses columns 2 and 3.
            if (Tr > 30 && Tr < 50)
            {
                i = 0; ii = 1;

                Double ag = MatrixParSis[0, i];                Vsup = MatrixParSis[0, ii];                Tri = 30;                Triu = 50;
                agg = clFunctionsGen.interpola_param_sismici(ag, Vsup, Tri, Triu, Tr);

                Double F0u = MatrixParSis[1, i];                Vsup = MatrixParSis[1, ii];
                F0 = clFunctionsGen.interpola_param_sismici(F0u, Vsup, Tri, Triu, Tr);

                Double Tcstaru = MatrixParSis[2, i];                Vsup = MatrixParSis[2, ii];
                Tcstar = clFunctionsGen.interpola_param_sismici(Tcstaru, Vsup, Tri, Triu, Tr);
            }
            if (Tr > 50 && Tr < 72)
            {
                i = 1; ii = 2;
                Double ag = MatrixParSis[0, i]; Vsup = MatrixParSis[0, ii]; Tri = 50; Triu = 72;
                agg = clFunctionsGen.interpola_param_sismici(ag, Vsup, Tri, Triu, Tr);

                Double F0u = MatrixParSis[1, i]; Vsup = MatrixParSis[1, ii];
                F0 = clFunctionsGen.interpola_param_sismici(F0u, Vsup, Tri, Triu, Tr);

                Double Tcstaru = MatrixParSis[2, i]; Vsup = MatrixParSis[2, ii];
                Tcstar = clFunctionsGen.interpola_param_sismici(Tcstaru, Vsup, Tri, Triu,Tr);
            }
            if (Tr > 72 && Tr < 101)
            {
                i = 2; ii = 3;
                Double ag = MatrixParSis[0, i]; Vsup = MatrixParSis[0, ii]; Tri = 72; Triu = 101;
                agg = clFunctionsGen.interpola_param_sismici(ag, Vsup, Tri, Triu, Tr);

                Double F0u = MatrixParSis[1, i]; Vsup = MatrixParSis[1, ii];
                F0 = clFunctionsGen.interpola_param_sismici(F0u, Vsup, Tri, Triu, Tr);

                Double Tcstaru = MatrixParSis[2, i]; Vsup = MatrixParSis[2, ii];
                Tcstar = clFunctionsGen.interpola_param_sismici(Tcstaru, Vsup, Tri, Triu, Tr);
            }
            if (Tr > 101 && Tr < 140)
            {
                i = 3; ii = 4;
                Double ag = MatrixParSis[0, i]; Vsup = MatrixParSis[0, ii]; Tri = 101; Triu = 140;
                agg = clFunctionsGen.interpola_param_sismici(ag, Vsup, Tri, Triu, Tr);

                Double F0u = MatrixParSis[1, i]; Vsup = MatrixParSis[1, ii];
                F0 = clFunctionsGen.interpola_param_sismici(F0u, Vsup, Tri, Triu, Tr);

                Double Tcstaru = MatrixParSis[2, i]; Vsup = MatrixParSis[2, ii];
                Tcstar = clFunctionsGen.interpola_param_sismici(Tcstaru, Vsup, Tri, Triu, Tr);
            }
            if (Tr > 140 && Tr < 201)
            {
                i = 4; ii = 5;
                Double ag = MatrixParSis[0, i]; Vsup = MatrixParSis[0, ii]; Tri = 140; Triu = 201;
                agg = clFunctionsGen.interpola_param_sismici(ag, Vsup, Tri, Triu, Tr);

                Double F0u = MatrixParSis[1, i]; Vsup = MatrixParSis[1, ii];
                F0 = clFunctionsGen.interpola_param_sismici(F0u, Vsup, Tri, Triu, Tr);

                Double Tcstaru = MatrixParSis[2, i]; Vsup = MatrixParSis[2, ii];
                Tcstar = clFunctionsGen.interpola_param_sismici(Tcstaru, Vsup, Tri, Triu, Tr);
            }
            if (Tr > 201 && Tr < 475)
            {
                i = 5; ii = 6;
                Double ag = MatrixParSis[0, i]; Vsup = MatrixParSis[0, ii]; Tri = 201; Triu = 475;
                agg = clFunctionsGen.interpola_param_sismici(ag, Vsup, Tri, Triu, Tr);

                Double F0u = MatrixParSis[1, i]; Vsup = MatrixParSis[1, ii];
                F0 = clFunctionsGen.interpola_param_sismici(F0u, Vsup, Tri, Triu, Tr);

                Double Tcstaru = MatrixParSis[2, i]; Vsup = MatrixParSis[2, ii];
                Tcstar = clFunctionsGen.interpola_param_sismici(Tcstaru, Vsup, Tri, Triu, Tr);
            }
            if (Tr > 475 && Tr < 975)
            {
                i = 6; ii = 7;
                Double ag = MatrixParSis[0, i]; Vsup = MatrixParSis[0, ii]; Tri = 475; Triu = 975;
                agg = clFunctionsGen.interpola_param_sismici(ag, Vsup, Tri, Triu, Tr);

                Double F0u = MatrixParSis[1, i]; Vsup = MatrixParSis[1, ii];
                F0 = clFunctionsGen.interpola_param_sismici(F0u, Vsup, Tri, Triu, Tr);

                Double Tcstaru = MatrixParSis[2, i]; Vsup = MatrixParSis[2, ii];
                Tcstar = clFunctionsGen.interpola_param_sismici(Tcstaru, Vsup, Tri, Triu, Tr);

            }
            if (Tr > 975 && Tr < 2475)
            {
                i = 7; ii = 8;
                Double ag = MatrixParSis[0, i]; Vsup = MatrixParSis[0, ii]; Tri = 975; Triu = 2475;
                agg = clFunctionsGen.interpola_param_sismici(ag, Vsup, Tri, Triu, Tr);

                Double F0u = MatrixParSis[1, i]; Vsup = MatrixParSis[1, ii];
                F0 = clFunctionsGen.interpola_param_sismici(F0u, Vsup, Tri, Triu, Tr);

                Double Tcstaru = MatrixParSis[2, i]; Vsup = MatrixParSis[2, ii];
                Tcstar = clFunctionsGen.interpola_param_sismici(Tcstaru, Vsup, Tri, Triu, Tr);
            }

            // The indexer overwrites the keys already added, whereas a second Add with the same
            // key would throw.
            rslt["agg"] = agg;
            rslt["F0"] = F0;
            rslt["Tcstar"] = Tcstar;

            return rslt;
        }

        /// <summary>
        /// The formula for the period is chosen by T1rif. With T1rif = -1, T1_c1 = 0.05 and H = 10,
        /// 10^0.75 = 5.623, so T1 = 0.281.
        /// </summary>
        public Double T1
        {
            get
            {
                Double rslt = T1rif;

                Double _H = H;
                // An H above 100 is divided by 100, so 1500 becomes 15. The next test recomputes
                // the same quotient, because H is positive whenever it runs, so H = 20000 ends at
                // 200.
                if (H > 100) _H = H / 100.0;
                if(_H > 100) _H = Math.Abs(H) / 100;

                // A negative H gives NaN here, because Math.Pow of a negative base with the
                // exponent 0.75 is NaN.
                if (T1rif == -1) rslt = T1_c1 * Math.Pow(_H, 0.75);
                // This branch ignores H and uses T1_npiani, so a value of 3 gives 0.3.
                if (T1rif == -2) rslt = 0.1 * T1_npiani;
                // This branch reads the index 1 values. Without overrides Tb[1] is Tc[1]/3, so the
                // mean is two thirds of Tc[1]; with category 2 defaults, Tc[1] = 0.386 and T1 =
                // 0.257.
                if (T1rif == -3) rslt = (Tb[1] + Tc[1]) / 2;        // medio
                return rslt;
            }
            set { }
        }

        /// <summary>
        /// A value of 1 switches on the rsl_ overrides in calcola_Ss, Tc, Tb and Td, and any other
        /// value ignores them.
        /// </summary>
        public int tipo_dati;
        public Double Agmin;
        public int nSt;
        public Double H;
        /// <summary>
        /// A positive value replaces Vn*cu in the Tr getter, while zero or a negative value keeps
        /// Vr.
        /// </summary>
        public Double Vrmod;
        public Double T1_npiani;
        public int NcatCarichi = 0;

        /// <summary>
        /// Creates a ParametriINGV element from xDoc but does not attach it, so the caller must
        /// append the returned node. xDoc is never reassigned even though it is passed by ref.
        /// Numbers are written with ToString(), so the current culture decides the decimal
        /// separator.
        /// </summary>
        public XmlNode xml_write(ref XmlDocument xDoc)
        {
            XmlElement wN;
            XmlNode wwN1,wwN2;
            int i = 0;
            string str_val = "";

            wN = xDoc.CreateElement("ParametriINGV");
            wN.SetAttribute("latitudine", latitudine.ToString());
            wN.SetAttribute("longitudine", longitudine.ToString());

            wN.SetAttribute("AgSLO", AgSLO.ToString());
            wN.SetAttribute("AgSLD", AgSLD.ToString());
            wN.SetAttribute("AgSLV", AgSLV.ToString());
            wN.SetAttribute("AgSLC", AgSLC.ToString());
            wN.SetAttribute("Agmin", Agmin.ToString());
            wN.SetAttribute("Agmax", Agmax.ToString());
            str_val = "";
            // Every value is followed by a '|', the last one included, so the default Tcstar
            // becomes 0.25|0.27|0.32|0.34| under a culture that uses a decimal point.
            for (i = 0; i < Tcstar.Length; i++) str_val += Tcstar[i].ToString() + "|";
            wN.SetAttribute("Tcstar", str_val);

            str_val = "";
            for (i = 0; i < Tr_espl.Length; i++) str_val += Tr_espl[i].ToString() + "|";
            wN.SetAttribute("Tr_espl", str_val);

            str_val = "";
            for (i = 0; i < F0.Length; i++) str_val += F0[i].ToString() + "|";
            wN.SetAttribute("F0", str_val);

            str_val = "";
            for (i = 0; i < Ss.Length; i++) str_val += Ss[i].ToString() + "|";
            wN.SetAttribute("Ss", str_val);

            str_val = "";
            for (i = 0; i < St_arrVal.Length; i++) str_val += St_arrVal[i].ToString() + "|";
            wN.SetAttribute("St_arrVal", str_val);


            str_val = "";
            for (i = 0; i < Stati_limite_attiva.Length; i++) str_val += Stati_limite_attiva[i].ToString() + "|";
            wN.SetAttribute("Stati_limite_attiva", str_val);

            str_val = "";
            for (i = 0; i < spostam_relativi_opt_rigidezza.Length; i++) str_val += spostam_relativi_opt_rigidezza[i].ToString() + "|";
            wN.SetAttribute("spostam_relativi_opt_rigidezza", str_val);

            str_val = "";
            for (i = 0; i < Spostam_relativi.Length; i++) str_val += Spostam_relativi[i].ToString() + "|";
            wN.SetAttribute("Spostam_relativi", str_val);

            str_val = "";
            // _Tb, _Tc, _Td and _Tr are written as last computed, because their getters are not
            // called here. Read Tb, Tc, Td and Tr first if the saved values must match the current
            // inputs.
            for (i = 0; i < _Tb.Length; i++) str_val += _Tb[i].ToString() + "|";
            wN.SetAttribute("_Tb", str_val);

            str_val = "";
            for (i = 0; i < _Tc.Length; i++) str_val += _Tc[i].ToString() + "|";
            wN.SetAttribute("_Tc", str_val);

            str_val = "";
            for (i = 0; i < _Td.Length; i++) str_val += _Td[i].ToString() + "|";
            wN.SetAttribute("_Td", str_val);

            str_val = "";
            for (i = 0; i < Pvr.Length; i++) str_val += Pvr[i].ToString() + "|";
            wN.SetAttribute("Pvr", str_val);

            str_val = "";
            for (i = 0; i < _Tr.Length; i++) str_val += _Tr[i].ToString() + "|";
            wN.SetAttribute("_Tr", str_val);

            wN.SetAttribute("tipo_dati", tipo_dati.ToString());
            wN.SetAttribute("rsl_Ss", clFunctionsGen.Array_to_string(rsl_Ss, "double", "|", 1));
            wN.SetAttribute("rsl_F0", clFunctionsGen.Array_to_string(rsl_F0, "double", "|", 1));
            wN.SetAttribute("rsl_Tb", clFunctionsGen.Array_to_string(rsl_Tb, "double", "|", 1));
            wN.SetAttribute("rsl_Tc", clFunctionsGen.Array_to_string(rsl_Tc, "double", "|", 1));
            wN.SetAttribute("rsl_Td", clFunctionsGen.Array_to_string(rsl_Td, "double", "|", 1));
            wN.SetAttribute("rsl_Tcstar", clFunctionsGen.Array_to_string(rsl_Tcstar, "double", "|", 1));

            wN.SetAttribute("St", St.ToString());
            wN.SetAttribute("nSt", nSt.ToString());
            wN.SetAttribute("I", I.ToString());
            wN.SetAttribute("H", H.ToString());
            wN.SetAttribute("q", q.ToString());
            wN.SetAttribute("q0", q0.ToString());
            wN.SetAttribute("kr", kr.ToString());
            wN.SetAttribute("regH", regH.ToString());

            wN.SetAttribute("Xi", Xi.ToString());
            wN.SetAttribute("Vn", Vn.ToString());
            wN.SetAttribute("Vrmod", Vrmod.ToString());
            wN.SetAttribute("Cluso", Cluso.ToString());
            wN.SetAttribute("T1rif", T1rif.ToString());
            wN.SetAttribute("T1_c1", T1_c1.ToString());
            wN.SetAttribute("CatTerr", CatTerr.ToString());

            // The matrix is written twice: flattened into this attribute, and as nested row and
            // col elements below. xml_read uses only the nested form.
            wN.SetAttribute("MatrixParSis", clFunctionsGen.Array_to_string(MatrixParSis, "double", "|", 2));

            // A failure while building the nested form is swallowed. The element then lacks its
            // MatrixParSis child, but the attributes already set are kept.
            try
            {
                wwN1 = xDoc.CreateElement("MatrixParSis");
                for (i = 0; i < MatrixParSis.GetLength(0); i++)
                {
                    wwN2 = xDoc.CreateElement("row");
                    for (int ii = 0; ii < MatrixParSis.GetLength(1); ii++)
                    {
                        System.Xml.XmlNode wwN3 = xDoc.CreateElement("col");
                        wwN3.InnerText = MatrixParSis[i,ii].ToString();
                        wwN2.AppendChild(wwN3);
                    }
                    wwN1.AppendChild(wwN2);
                }
                wN.AppendChild(wwN1);
            }
           catch { }

            return wN;
        }
        /// <summary>
        /// Each attribute is optional, and a missing one leaves its field as it was. A failed
        /// scalar conversion shows a message and keeps the old value, except for q, q0, regH and
        /// kr, whose errors pass silently.
        /// </summary>
        public void xml_read(XmlNode xN)
        {
            XmlNode xxN;
            if (xN.Attributes.GetNamedItem("latitudine") != null)
            {
                try
                {
                    latitudine = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("latitudine").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }

            if (xN.Attributes.GetNamedItem("longitudine") != null)
            {
                try
                {
                    longitudine = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("longitudine").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }

            if (xN.Attributes.GetNamedItem("AgSLO") != null)
            {
                try
                {
                    AgSLO = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("AgSLO").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("AgSLD") != null)
            {
                try
                {
                    AgSLD = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("AgSLD").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("AgSLV") != null)
            {
                try
                {
                    AgSLV = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("AgSLV").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("AgSLC") != null)
            {
                try
                {
                    AgSLC = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("AgSLC").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("Agmin") != null)
            {
                try
                {
                    Agmin = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("Agmin").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("Agmax") != null)
            {
                try
                {
                    Agmax = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("Agmax").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }

            // Tcstar must have exactly four values, and a wrong length zeroes the array. With an
            // all-zero Tcstar and CatTerr 2 to 5, Cc raises 0 to a negative power, which gives
            // infinity, and Tc becomes infinity times 0, which is NaN.
            if (xN.Attributes.GetNamedItem("Tcstar") != null)
            {
                Tcstar = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("Tcstar").Value, new char[] { '|' },false);
                if (Tcstar.Length!=4)
                {
                    Tcstar = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo: \n Parametri di calcolo -> Tcstar");
                }
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo: \n Parametri di calcolo -> Tcstar");
            }
            // The measured rsl_ arrays and Tr_espl may be absent without any message, in which
            // case they keep their current values.
            if (xN.Attributes.GetNamedItem("rsl_Tcstar") != null)
            {
                rsl_Tcstar = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("rsl_Tcstar").Value, new char[] { '|' }, false);
                if (rsl_Tcstar.Length != 4)
                {
                    rsl_Tcstar = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo: \n Parametri di calcolo -> rsl_Tcstar");
                }
            }
            if (xN.Attributes.GetNamedItem("rsl_F0") != null)
            {
                rsl_F0 = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("rsl_F0").Value, new char[] { '|' }, false);
                if (rsl_F0.Length != 4)
                {
                    rsl_F0 = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo: \n Parametri di calcolo -> rsl_F0");
                }
            }
            if (xN.Attributes.GetNamedItem("rsl_Ss") != null)
            {
                rsl_Ss = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("rsl_Ss").Value, new char[] { '|' }, false);
                if (rsl_Ss.Length != 4)
                {
                    rsl_Ss = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo: \n Parametri di calcolo -> rsl_Ss");
                }
            }
            if (xN.Attributes.GetNamedItem("rsl_Tb") != null)
            {
                rsl_Tb = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("rsl_Tb").Value, new char[] { '|' }, false);
                if (rsl_Tb.Length != 4)
                {
                    rsl_Tb = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo: \n Parametri di calcolo -> rsl_Tb");
                }
            }
            if (xN.Attributes.GetNamedItem("rsl_Tc") != null)
            {
                rsl_Tc = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("rsl_Tc").Value, new char[] { '|' }, false);
                if (rsl_Tc.Length != 4)
                {
                    rsl_Tc = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo: \n Parametri di calcolo -> rsl_Tc");
                }
            }
            if (xN.Attributes.GetNamedItem("rsl_Td") != null)
            {
                rsl_Td = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("rsl_Td").Value, new char[] { '|' }, false);
                if (rsl_Td.Length != 4)
                {
                    rsl_Td = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo: \n Parametri di calcolo -> rsl_Td");
                }
            }
            if (xN.Attributes.GetNamedItem("Tr_espl") != null)
            {
                Tr_espl = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("Tr_espl").Value, new char[] { '|' }, false);
                if (Tr_espl.Length != 4)
                {
                    Tr_espl = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo \n err Tr_espl");
                }
            }
            if (xN.Attributes.GetNamedItem("F0") != null)
            {
                F0 = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("F0").Value, new char[] { '|' }, false);
                if (F0.Length != 4)
                {
                    F0 = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo \n err F0");
                }
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo : F0");
            }
            // Ss must have eight values, matching its declared size, unlike the four-value arrays
            // around it.
            if (xN.Attributes.GetNamedItem("Ss") != null)
            {
                Ss = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("Ss").Value, new char[] { '|' }, false);
                if (Ss.Length != 8)
                {
                    Ss = new double[] { 0, 0, 0, 0, 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo \n err Ss");
                }
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo : Ss");
            }
            if (xN.Attributes.GetNamedItem("St_arrVal") != null)
            {
                St_arrVal = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("St_arrVal").Value, new char[] { '|' }, false);
                if (St_arrVal.Length != 4)
                {
                    St_arrVal = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo \n err St_arrVal");
                }
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo : St (arr) ");
            }

            // There is no length check here, so whatever count the string holds becomes the new
            // array.
            if (xN.Attributes.GetNamedItem("Stati_limite_attiva") != null)
            {
                Stati_limite_attiva = clFunctionsGen.Array_int_from_str(xN.Attributes.GetNamedItem("Stati_limite_attiva").Value, new char[] { '|' }, false);
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo : stati limite attivi");
            }

            if (xN.Attributes.GetNamedItem("Spostam_relativi") != null)
            {
                Spostam_relativi = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("Spostam_relativi").Value, new char[] { '|' }, false);
                if (Spostam_relativi.Length != 4)
                {
                    Spostam_relativi = new double[] { 0.04 / (2.0 * 5.0 * 1.5), 0.04 / (2.0 * 5.0), 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo \n err Spostam_relativi");
                }
                // correzione valori errati da precedenti update
                if (Spostam_relativi[1] == 0.04)
                {
                    Spostam_relativi = new double[] { 0.04 / (2.0 * 5.0 * 1.5), 0.04 / (2.0 * 5.0), 0, 0 };
                }
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo :\n - spostamenti relativi ");
            }


            if (xN.Attributes.GetNamedItem("_Tb") != null)
            {
                _Tb = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("_Tb").Value, new char[] { '|' }, false);
                if (_Tb.Length != 4)
                {
                    _Tb = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo \n err _Tb");
                }
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo : \n - Tb");
            }
            if (xN.Attributes.GetNamedItem("_Tc") != null)
            {
                _Tc = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("_Tc").Value, new char[] { '|' }, false);
                if (_Tc.Length != 4)
                {
                    _Tc = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo \n err _Tc");
                }
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo : \n  - Tc ");
            }
            if (xN.Attributes.GetNamedItem("_Td") != null)
            {
                _Td = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("_Td").Value, new char[] { '|' }, false);
                if (_Td.Length != 4)
                {
                    _Td = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo \n err _Td");
                }
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo : \n  - Td ");
            }
            // A zero-filled Pvr from a wrong length makes every ln(1 - 0) zero, so the Tr getter
            // floors every index to 30.
            if (xN.Attributes.GetNamedItem("Pvr") != null)
            {
                Pvr = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("Pvr").Value, new char[] { '|' }, false);
                if (Pvr.Length != 4)
                {
                    Pvr = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo \n err Pvr");
                }
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo : \n  - Pvr");
            }
            // _Tr is loaded here, but the next Tr read overwrites it from Vr, Pvr and Tr_espl.
            if (xN.Attributes.GetNamedItem("_Tr") != null)
            {
                _Tr = clFunctionsGen.Array_db_from_str(xN.Attributes.GetNamedItem("_Tr").Value, new char[] { '|' }, false);
                if (_Tr.Length != 4)
                {
                    _Tr = new double[] { 0, 0, 0, 0 };
                    MessageBox.Show("Impossibile leggere i dati di calcolo \n err _Tr");
                }
            }
            else
            {
                MessageBox.Show("Impossibile leggere i dati di calcolo  : \n  - _Tr");
            }

            if (xN.Attributes.GetNamedItem("St") != null)
            {
                try
                {
                    St  = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("St").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("nSt") != null)
            {
                try
                {
                    nSt = clFunctionsGen.func_converti_string_to_int(xN.Attributes.GetNamedItem("nSt").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }

            if (xN.Attributes.GetNamedItem("I") != null)
            {
                try
                {
                    I = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("I").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("H") != null)
            {
                try
                {
                    H = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("H").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }

            // Unlike the other scalars, q, q0, regH and kr drop conversion errors silently and
            // keep their previous values.
            if (xN.Attributes.GetNamedItem("q") != null)
            {
                try
                {
                    q = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("q").Value);
                }
                catch (System.Exception)
                {
                }
            }
            if (xN.Attributes.GetNamedItem("q0") != null)
            {
                try
                {
                    q0 = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("q0").Value);
                }
                catch (System.Exception)
                {
                }
            }
            if (xN.Attributes.GetNamedItem("regH") != null)
            {
                try
                {
                    regH = clFunctionsGen.func_converti_string_to_int(xN.Attributes.GetNamedItem("regH").Value);
                }
                catch (System.Exception)
                {
                }
            }
            if (xN.Attributes.GetNamedItem("kr") != null)
            {
                try
                {
                    kr = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("kr").Value);
                }
                catch (System.Exception)
                {
                }
            }
            
            if (xN.Attributes.GetNamedItem("Xi") != null)
            {
                try
                {
                    Xi = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("Xi").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("Vn") != null)
            {
                try
                {
                    Vn = clFunctionsGen.func_converti_string_to_int(xN.Attributes.GetNamedItem("Vn").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("Cluso") != null)
            {
                try
                {
                    Cluso = clFunctionsGen.func_converti_string_to_int(xN.Attributes.GetNamedItem("Cluso").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
                
            if (xN.Attributes.GetNamedItem("T1rif") != null)
            {
                try
                {
                    T1rif = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("T1rif").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("T1_c1") != null)
            {
                try
                {
                    T1_c1 = clFunctionsGen.func_converti_string_to_db(xN.Attributes.GetNamedItem("T1_c1").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
            if (xN.Attributes.GetNamedItem("CatTerr") != null)
            {
                try
                {
                    CatTerr = clFunctionsGen.func_converti_string_to_int(xN.Attributes.GetNamedItem("CatTerr").Value);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }


            // Only the nested MatrixParSis element is read, not the flattened attribute. The row
            // count comes from all row elements and the column count from the first row. If the
            // first row has no col children, the current matrix stays untouched.
            xxN = xN.SelectSingleNode("MatrixParSis");
            if ((xxN!=null) && ((xxN.SelectSingleNode("row").SelectNodes("col").Count>0)))
            {
                try
                {
                    // The matrix is replaced before parsing, so a failure partway through, such as
                    // a row shorter than the first, leaves the remaining cells at zero and is shown.
                    MatrixParSis = new Double[xxN.SelectNodes("row").Count, xxN.SelectSingleNode("row").SelectNodes("col").Count];
                    for (int i = 0; i < MatrixParSis.GetLength(0); i++)
                    {
                        for (int ii = 0; ii < MatrixParSis.GetLength(1); ii++)
                        {
                            // Each cell selects the row and col lists from the XML again, so cell
                            // [i, ii] is the text of the ii-th col in the i-th row.
                            MatrixParSis[i,ii] = clFunctionsGen.func_converti_string_to_db(xxN.SelectNodes("row")[i].SelectNodes("col")[ii].InnerText);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Impossibile caricare correttamente i dati di calcolo.\n Errore in fase di lettura.\n\n" + ex.Message);
                }
            }
        }
        public bool xml_read_data_from_file(string fileXML)
        {
            if (!File.Exists(fileXML))
            {
                return false;
            }

            return true;
        }
    }
}
