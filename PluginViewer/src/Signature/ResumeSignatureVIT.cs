/*
 * Builds one signature summary per block, reading each body amount from Champ7, the account from
 * header Champ4 to Champ6 joined with spaces, and the total from footer Champ1. rens is replaced
 * by a new array with one entry per block, each linked to sf.
 */
using System;
using PluginViewer.CFONB;

namespace PluginViewer.Signature
{
    public class ResumeSignatureVIT : ResumeSignature
    {
        public ResumeSignatureVIT()
            : base()
        {
        }
        public override void AnalyseFileCFonb(PluginViewer.CFONB.BkECFonbFile file, BkESignatureFichier sf, ref BkESignatureRens[] rens)
        {
            int rensIndex = 0;
            rens = new BkESignatureRens[file.Blocks.Count];
                foreach (PluginViewer.CFONB.BkECFonbBlock blk in file.Blocks)
                {
                    BkESignatureRens r = new BkESignatureRens();
                    r.NombreVirement = blk.Body.Count.ToString();

                    // With no body lines, the summary shows min 100000000000000.00 and max 0.00.
                    decimal max = 0.0m;
                    decimal min = 100000000000000.0m;

                    foreach (PluginViewer.CFONB.BkECFonbLine line in blk.Body)
                    {
                        // There is no catch here, so an amount rejected by decimal.Parse throws
                        // out of the method after rens has already been replaced and partly
                        // filled.
                        decimal montant = decimal.Parse(line.Champ7.Trim());
                        if (max < montant)
                            max = montant;

                        if (min > montant)
                            min = montant;
                    }

                    // Header and footer are read only when their group has exactly one line. A
                    // footer total that does not parse leaves MontantTotal unset.
                    if (blk.Header.Count == 1)
                    {
                        BkECFonbLine lineHeader = blk.Header[0];
                        r.Compte = (lineHeader.Champ4 + ' ' + lineHeader.Champ5 + ' ' + lineHeader.Champ6);
                        r.Device = (lineHeader.Champ7);
                    }

                    if (blk.Footer.Count == 1)
                    {
                        BkECFonbLine lineFooter = blk.Footer[0];

                        decimal totalGeneral = 0.0m;

                        if (decimal.TryParse(lineFooter.Champ1.Trim(), out totalGeneral))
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
