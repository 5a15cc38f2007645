/*
 * Summarises a parsed transfer file for signature, producing one BkESignatureRens per block. Each
 * holds the body line count, the smallest and largest Champ7 amounts, the account and currency
 * from a lone header line, and the total from a lone footer line.
 */
using System;
using PluginViewer.CFONB;

namespace PluginViewer.Signature
{
	public class ResumeSignatureVIR : ResumeSignature
	{
		public ResumeSignatureVIR()
		{
		}

		public override void AnalyseFileCFonb(BkECFonbFile file, BkESignatureFichier sf, ref BkESignatureRens[] rens)
		{
			int	no = 0;

			// Sized to the block count, replacing whatever array the caller passed in.
			rens = new BkESignatureRens[file.Blocks.Count ];

			foreach(BkECFonbBlock block in file.Blocks)
			{
				BkESignatureRens rensBlock = new BkESignatureRens();
				rensBlock.NombreVirement = block.Body.Count.ToString();

				// The minimum starts at a large value, so a block with no body lines reports
				// 99999999999999.00 as its minimum and 0.00 as its maximum.
				decimal	min		= 99999999999999;
				decimal	max		= 0;

				foreach (BkECFonbLine line in block.Body)
				{
					// Parse throws on an amount that is not a number, which stops the whole
					// summary.
					decimal	montant	= decimal.Parse(line.Champ7.Trim());

					if (max < montant)
						max	= montant;
					if (min > montant)
						min	= montant;
				}

				// Header and footer values are read only when exactly one such line exists.
				// Otherwise those fields stay unset.
				if (block.Header.Count == 1)
				{
					BkECFonbLine	entete	= block.Header[0];
					rensBlock.Compte	= entete.Champ4 + " " + entete.Champ5 + " " + entete.Champ6;
					rensBlock.Device	= entete.Champ7;
				}

				if (block.Footer.Count == 1)
				{
					BkECFonbLine	pied = block.Footer[0];
					decimal value;
					// TryParse leaves MontantTotal unset when the footer value is not a number.
					if (decimal.TryParse(pied.Champ1.Trim(), out value))
					{
						rensBlock.MontantTotal = value.ToString("f2");
					}
				}

				rensBlock.MontantInferieur	= (min).ToString("f2");
				rensBlock.MontantSuperieur	= (max).ToString("f2");
				rensBlock.Parent			= sf;

				rens[no] = rensBlock;

				no++;
			}

		}

	}
}
