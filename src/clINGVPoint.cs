namespace MappeSismiche
{
    /// <summary>
    /// One point of the national hazard grid, with ag, F0 and Tc given for each of the nine return
    /// periods in Tr.
    /// </summary>
    class clINGVPoint
    {
        public int ID;
        public double LON;
        public double LAT;
        public double ag0;
        public int indTr;
        /// <summary>
        /// The ag, F0 and Tc arrays are indexed in step with these nine periods.
        /// </summary>
        public double[] Tr = { 30, 50, 72, 101, 140, 201, 475, 975, 2475 };  // periodi di ritorno relativi alla grigliatura INGV
        public double[] ag = new double[9];  // accelerazione massima
        public double[] F0 = new double[9];  // fattore di amplificazione
        public double[] Tc = new double[9];  // periodo corrispondente all’inizio del tratto a velocità costante dello spettro

        /// <summary>
        /// Writes only ID, LON, LAT and ag0, in current-culture number format. The opening tag is
        /// not closed here.
        /// </summary>
        public string xml_write()
        {
            // metodo per la scrittura della stringa xml del modulo

            string outs = "<INGVPoint ID='" + ID.ToString() + "'>";  // apertura tag modulo

            outs = outs +
                "<ID>" + ID.ToString() + "</ID>" +
                "<LON>" + LON.ToString() + "</LON>" +
                "<LAT>" + LAT.ToString() + "</LAT>" +
                "<ag0>" + ag0.ToString() + "</ag0>"
                ;




            return outs;
        }


    
    }
}
