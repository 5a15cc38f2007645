/*
 * Builds one signature summary per block of a parsed CFONB file. Each summary holds the body line
 * count, the smallest and largest Champ8 amounts, the account and currency from the header, and
 * the total from the footer.
 */
using System;
using System.Globalization;
using PluginViewer.CFONB;

namespace PluginViewer.Signature
{
	public class ResumeSignaturePRE : ResumeSignature
	{
		public ResumeSignaturePRE() { }

		public override void AnalyseFileCFonb(BkECFonbFile file, BkESignatureFichier sf, ref BkESignatureRens[] rens)
		{
			int index = 0;
			// The array is sized to the block count, so index matches each block's position.
			rens = new BkESignatureRens[file.Blocks.Count];

			foreach (BkECFonbBlock block in file.Blocks)
			{
				BkESignatureRens ren = new BkESignatureRens();
				ren.NombreVirement = block.Body.Count.ToString();

				#region Valeur des MONTANT
				// The extremes start from sentinels; lines whose Champ8 fails to parse are skipped
				// by the empty catch.
				decimal max = 0.0m;
				decimal min = 100000000000000.0m;
				foreach (BkECFonbLine line in block.Body)
				{
					try
					{
						// decimal.Parse uses the current culture, so the comma decimal written by
						// the amount formatting only parses under a comma-decimal culture.
						decimal montant = decimal.Parse(line.Champ8.Trim());
						if (max < montant)
							max = montant;
						if (min > montant)
							min = montant;
					}
					catch { }
				}
				#endregion

				#region header
				// The account and currency are set only when the block has exactly one header
				// line; otherwise they stay unset.
				if (block.Header.Count == 1)
				{
					BkECFonbLine header = block.Header[0];
					ren.Compte = header.Champ4 + " " + header.Champ5 + " " + header.Champ6;
					ren.Device = header.Champ7;
				}

				#endregion

				#region footer
				if (block.Footer.Count == 1)
				{
					BkECFonbLine footer = block.Footer[0];
					decimal total = 0;
					// The total is set only when the footer's Champ2 parses; 1234.5 is then
					// written with two decimals.
					if (decimal.TryParse(footer.Champ2.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out total))
						ren.MontantTotal = total.ToString("f2");
				}
				#endregion

				ren.MontantInferieur = min.ToString("f2");
				ren.MontantSuperieur = max.ToString("f2");
				ren.Parent = sf;

				rens[index] = ren;

				index++;
			}
		}
	}
}
