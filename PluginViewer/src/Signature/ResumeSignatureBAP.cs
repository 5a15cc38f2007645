/*
 * Builds one signature summary per block of a parsed CFONB file. Each summary holds the number of
 * body lines, the smallest and largest amount taken from the first line of each body line's
 * Champ12, the account and currency from the header, and the total from the footer. rens is
 * replaced by a new array with one entry per block, each linked to sf.
 */
using System;
using PluginViewer.CFONB;

namespace PluginViewer.Signature
{
    public class ResumeSignatureBAP : ResumeSignature
        {
         public ResumeSignatureBAP()
                : base()
            {
            }
        public override void AnalyseFileCFonb(PluginViewer.CFONB.BkECFonbFile file, BkESignatureFichier sf,ref BkESignatureRens[] rens)
        {

            char[] splitLine = new char[]{'\n'};

            int rensIndex = 0;
            rens = new BkESignatureRens[file.Blocks.Count];
            foreach (PluginViewer.CFONB.BkECFonbBlock blk in file.Blocks)
            {
                BkESignatureRens r = new BkESignatureRens();
                r.NombreVirement = blk.Body.Count.ToString();

                // Start values: with no body line, or when the first amount fails to parse, the
                // summary shows min 100000000000000.00 and max 0.00.
                decimal max = 0.0m;
                decimal min = 100000000000000.0m;

                // A parse failure silently ends the scan for this block, and amounts read before
                // it still count.
                try
                {
                    foreach (PluginViewer.CFONB.BkECFonbLine line in blk.Body)
                    {
                        string[] sLines = line.Champ12.Split(splitLine);
                        // decimal.Parse uses the current culture, so decimals with a comma parse
                        // only where the comma is the decimal separator.
                        decimal montant = decimal.Parse(sLines[0].Trim());
                        if (max < montant)
                            max = montant;

                        if (min > montant)
                            min = montant;
                    }
                }
                catch (Exception)
                {

                }

                // Header and footer are read only when their group has exactly one line; otherwise
                // Compte, Device or MontantTotal stay unset. MontantTotal also stays unset when
                // the footer amount does not parse.
                if (blk.Header.Count == 1)
                {
                    BkECFonbLine lineHeader = blk.Header[0];
                    r.Compte = (lineHeader.Champ4);
                    r.Device = (lineHeader.Champ7);
                }
                if (blk.Footer.Count == 1)
                {
                    BkECFonbLine lineFooter = blk.Footer[0];

                    decimal totalGeneral = 0.0m;

                    if (decimal.TryParse(lineFooter.Champ3.Trim(), out totalGeneral))
                    {
                        r.MontantTotal = (totalGeneral.ToString("f2"));
                    }
                }

                // f2 gives two decimals with the current culture's separator.
                r.MontantInferieur = (min.ToString("f2"));
                r.MontantSuperieur = (max.ToString("f2"));
                r.Parent = sf;
                rens[rensIndex] = r;
                rensIndex++;
                
            }
            return;
        }
    }
}
