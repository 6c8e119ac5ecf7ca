using System;
using System.Xml.Serialization;
using System.Globalization;
using System.Windows.Forms;

namespace MappeSismiche
{
    class clFunctionsGen
    {
        // funzione che determino il separatore decimale
        public static string Separatore_decimale()
        {
            // Formats 0.5 under the current culture and takes the separator it shows.
            string s = "";

            double d = 0.5;

            if (d.ToString().Contains(",")) s = ",";
            // When both checks match, "." wins because it is tested second; when neither matches,
            // the empty string is returned.
            if (d.ToString().Contains(".")) s = ".";

            return s;

        }

        // funzione che determina una stringa di formattazione in base ai decimali
        public static string string_format_decimale(int numdec)
        {

            if (numdec <= 0) return "0";

            // In a custom numeric format "." always means the decimal point, whatever the
            // culture. For example, numdec 3 gives "0.000".
            string virgola = ".";
            string final = "0" + virgola;
            // Appends one "0" per decimal place after the point, so the length is numdec + 2.
            for (int j = 0; j < numdec; j++)
            {
                final = final + "0";
            }
            return final;
        }


        // funzione che converte una stringa in intero
        public static int func_converti_string_to_int(string str)
        {
            // str attesa come stringa di un numero intero
            if (str == "") return 0;
            int intero = 0;

            try
            {

                // The fractional part is cut off, not rounded: "-3.9" becomes "-3" and "12,7"
                // becomes "12". Text that still fails to convert is caught below and gives 0.
                if (str.Contains(".")) str = str.Split(new char[] { '.' })[0];
                if (str.Contains(",")) str = str.Split(new char[] { ',' })[0];
                
                intero = Convert.ToInt32(str);
                return intero;
            }
            catch { }
            return intero;
        }

        // funzione che converte una stringa in db
        public static double func_converti_string_to_db(string str)
        {
            
            if (str == "") return 0;

            // The check ignores case, so both "1E5" and "1e5" take the exponent path. That path
            // parses its mantissa through this method again, and the mantissa holds no 'e', so the
            // calls stop there.
            if (str.ToLower().Contains("e")) {

                return func_converti_stringE_to_db(str);
                
            }

            System.Globalization.NumberFormatInfo nase;
            nase = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
            double f = 0;

            try
            {
                
                // Rewrites both '.' and ',' into the culture separator, so "2.5" and "2,5" parse
                // alike under any culture; a failed parse leaves f at 0.
                str = kf_format_str_number(str);

                f = Convert.ToDouble(str, nase);


            }
            catch
            {

            }


            return f;
        }

        public static double func_converti_stringE_to_db(string str)
        {
            // str numero espresso in notazione del tipo 1e-5

            if (str == "") return 0;
            str = str.ToLower();

            // Only the first two pieces are used: the mantissa, then the exponent with its sign.
            // Text with more than one 'e' ignores the rest.
            string[] splittato = str.Split(new char[] { 'e' });


            System.Globalization.NumberFormatInfo nase;
            nase = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

            double mantissa = 0;
            double esponente = 0;
            int segno = 1;

            if (splittato.Length > 1)
            {
                // The sign is kept in segno, because sesp has its '-' and '+' removed below.
                if (splittato[1].StartsWith("-")) segno = -1;
                if (splittato[1].StartsWith("+")) segno = 1;

            }
               

            // A single piece means the text had no 'e', which can only happen when this method is
            // called directly.
            if (splittato.Length == 1)
            {
                

                try
                {

                    mantissa = Convert.ToDouble(splittato[0].Replace(".", ",").Replace(",", nase.NumberDecimalSeparator), nase);

                    mantissa  = func_converti_string_to_db(splittato[0]);


                }
                catch
                {

                }
            }





            if (splittato.Length > 1)
            {
                try
                {
                    string sesp = splittato[1].Replace("-", "");
                    sesp = sesp.Replace("+", "");

                    // Strips at most ten leading zeros from the exponent, so "05" becomes "5".
                    // Setting i to 100 ends the loop at the first non-zero character.
                    for (int i = 0; i < 10; i++)
                    {
                        if (sesp.StartsWith("0"))
                        {
                            sesp = sesp.Substring(1, sesp.Length - 1);
                        }
                        else
                        {
                            i = 100;
                        }

                    }


                    mantissa = Convert.ToDouble(splittato[0].Replace(",", Virgoladecimale).Replace(".", Virgoladecimale), nase);
                    esponente = Convert.ToDouble(sesp.Replace(",", nase.NumberDecimalSeparator).Replace(".", Virgoladecimale), nase);

                    mantissa = func_converti_string_to_db(splittato[0]);
                    // Example: "1.5e-3" gives mantissa 1.5, segno -1 and esponente 3, so the
                    // result is 1.5 × 10^-3 = 0.0015. If a conversion throws, the value reached so
                    // far is returned, which is 0 when the first conversion fails.
                    mantissa *= Math.Pow(10.0, segno * esponente);


                }
                catch
                {

                }
            }


            return mantissa;
        }


        public static string kf_format_str_number(string instr)
        {
            // Double quotes are removed and the text is trimmed. Every '.' and ',' then becomes
            // the culture separator, so thousands marks and the decimal mark look the same at this
            // point.
            string outs = instr.Replace("\"", "").Trim();

            outs = outs.Replace(".", Virgoladecimale);
            outs = outs.Replace(",", Virgoladecimale);

            char separatore = '.';
            if (Virgoladecimale == ",") separatore = ',';

            // Keeps only the last separator as the decimal mark and joins the rest. With ",":
            // "1.234,5" becomes "1,234,5", splits into "1", "234" and "5", and is rebuilt as
            // "1234,5".
            if (outs.Split(separatore).Length > 1)
            {
                string[] lisostr = outs.Split(separatore);

                string ab = lisostr[0];
                try
                {
                    for (int i = 1; i < lisostr.Length; i++)
                    {
                        if (i == lisostr.Length - 1)
                        {
                            ab = ab + Virgoladecimale;
                        }
                        ab = ab + lisostr[i];
                    }
                }
                catch { }
                outs = ab;
            }



            return outs;
        }

        // funzione interpolazione esponenziale 
        public static double interpola_param_sismici(double p1, double p2, double Tr1, double Tr2, double Tr)
        {
            // Power-law interpolation: p = p1 · (Tr/Tr1)^n, with n = ln(p2/p1)/ln(Tr2/Tr1), so Tr
            // = Tr1 gives p1 and Tr = Tr2 gives p2. Example: p1 0.1, p2 0.2, Tr1 50, Tr2 100 and
            // Tr 75 give n = 1 and 0.15. All values must be positive and Tr1 must differ from Tr2,
            // or the result is NaN or infinite.
            double ln_p  = Math.Log(p1);
            double n = Math.Log(p2 / p1) / Math.Log(Tr2 / Tr1);

            // interpolazione esponenziale: la funzione exp permette di tornare a valori lineari 
            return Math.Exp(ln_p + n * Math.Log(Tr / Tr1));
        }

        // funzione che passa da un vettore di valori (struttura) a una stringa
        public static string Array_to_string(object array, string tipo, string separator, int ndim)
        {
            string ss = "";
            int i = 0;
            int j = 0;

            // If the cast fails for the given tipo, the exception is swallowed and the text built
            // so far, usually empty, is returned.
            if (ndim < 2)
            {
                if (tipo == "string")
                {
                    try
                    {
                        string[] ar = (string[])array;

                        for (i = 0; i < ar.Length; i++)
                        {
                            ss += ar[i];
                            // Strings get a separator only between items; the number branches
                            // below add one after every item, including the last.
                            if (i < ar.Length - 1) ss += separator;
                        }
                    }
                    catch { }
                }

                // In 1-D both "double" and "db" are accepted; the 2-D branch accepts only
                // "double".
                if (tipo == "double" | tipo == "db")
                {
                    try
                    {
                        double[] ar = (double[])array;

                        for (i = 0; i < ar.Length; i++)
                        {
                            
                                ss = ss + ar[i].ToString() + separator;
                            
                        }
                    }
                    catch { }
                }

                if (tipo == "int")
                {
                    try
                    {
                        int[] ar = (int[])array;

                        for (i = 0; i < ar.Length; i++)
                        {
                            
                                ss = ss + ar[i].ToString() + separator;
                            
                        }
                    }
                    catch { }
                }


            }
            else
            {

                if (tipo == "string")
                {
                    try
                    {
                        string[,] ar = (string[,])array;

                        for (i = 0; i < ar.GetLength(0); i++)
                        {
                            for (j = 0; j < ar.GetLength(1); j++)
                            {
                                ss = ss + ar[i, j] + separator;
                            }
                            // Each row ends with an extra separator. With ";", int {{1,2},{3,4}}
                            // gives "1;2;;3;4;;".
                            ss += separator;
                        }
                    }
                    catch { }
                }

                if (tipo == "double")
                {
                    try
                    {
                        double[,] ar = (double[,])array;

                        for (i = 0; i < ar.GetLength(0); i++)
                        {
                            for (j = 0; j < ar.GetLength(1); j++)
                            {
                                // 2-D doubles are rounded to 10 decimals before they are written
                                // with the current culture's format.
                                ss = ss + Math.Round(ar[i, j], 10) + separator;
                            }
                            ss += separator;
                        }
                    }
                    catch { }
                }



                if (tipo == "int")
                {
                    try
                    {
                        int[,] ar = (int[,])array;

                        for (i = 0; i < ar.GetLength(0); i++)
                        {
                            for (j = 0; j < ar.GetLength(1); j++)
                            {
                                ss = ss + ar[i, j] + separator;
                            }
                            ss += separator;
                        }
                    }
                    catch { }
                }


            }
            return ss;
        }




        // funzione che genera un array si db da una stringa
        public static double[] Array_db_from_str(string str, char[] separator, bool b_last)
        {
            
            string[] split = str.Split(separator);
            int dim = split.Length;
            // With b_last false, the last split piece is dropped. That is the empty piece after a
            // trailing separator: "1;2;" gives [1, 2]. Empty input then gives an empty array.
            if (b_last == false) dim = dim - 1;
            double[] set = new double[dim];
            for (int i = 0; i < dim; i++)
            {
                set[i] = func_converti_string_to_db(split[i].Trim());
            }

            return set;



        }

        // funzione che genera un array di int da una stringa
        public static int[] Array_int_from_str(string str, char[] separator, bool b_last)
        {

            string[] split = str.Split(separator);
            int dim = split.Length;
            if (b_last == false) dim = dim - 1;
            int[] set = new int[dim];
            for (int i = 0; i < dim; i++)
            {
                try {
                    // Entries that int.Parse rejects stay 0 and do not stop the loop.
                    set[i] = int.Parse(split[i].Trim());
                    }
                catch 
                {
                }
            }

            return set;



        }








        // separatore delle virgole
        public static string Virgoladecimale = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

    }
}
