/*
 * Tests the DADS-U plug-in in two ways. The first tests split sample files into messages and look
 * for field codes inside each tagged block. The rest build a Declaration whose tree holds every
 * field of the rules, fill it from the sample file's code-to-value pairs with one or two values
 * changed, validate it, and list the data fields left in error. _values parses the sample file,
 * and _inError runs loading, validation and the collection of failing field codes, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using Eai.Shell.Plugins;
using Xunit;

namespace Backend.Tests.Plugins
{
    public class DadsuTests
    {
        private static readonly Encoding Iso = Encoding.GetEncoding("ISO-8859-1");

        private static string _data(string name)
        {
            return Path.Combine(PluginsTests.InstallFolder, "TestData", name);
        }

        private static string _split(string file)
        {
            // The plug-in is loaded from the install folder on each call; its reader opens the
            // file, and Eclater returns the whole split result as one text before the reader is
            // closed.
            IDADSUPlugIn plugIn = new EaiPluginsLoader(PluginsTests.InstallFolder).DADSUPlugIn;
            using (StreamReader reader = plugIn.CreateReader(file))
            {
                return plugIn.Eclater(reader);
            }
        }

        private static string _block(string text, string tag)
        {
            // Returns the text from the opening tag up to the closing tag, with the opening tag
            // included and the closing tag left out: for "<A>x</A>" and tag A, begin is 0, end is
            // 4 and the result is "<A>x".
            int begin = text.IndexOf("<" + tag + ">", StringComparison.Ordinal);
            int end = text.IndexOf("</" + tag + ">", StringComparison.Ordinal);
            Assert.True(begin >= 0 && end > begin, tag + " missing");
            return text.Substring(begin, end - begin);
        }

        [Fact]
        public void CompleteDeclarationIsSplitIntoItsTdsIrcAndIpMessages()
        {
            string result = _split(_data("dadsu-01.txt"));
            string tds = _block(result, "DADSU_TDS"), irc = _block(result, "DADSU_IRC"), ip = _block(result, "DADSU_IP");

            // The same field carries a different value in each block, and the S10 field asserted
            // next is absent from the whole result.
            Assert.Contains("S20.G01.00.004.001,'02'", tds);
            Assert.Contains("S20.G01.00.004.001,'07'", irc);
            Assert.Contains("S20.G01.00.004.001,'08'", ip);
            Assert.DoesNotContain("S10.G01.00.008,", result);
            Assert.Contains("S44.G03.00.001", irc);
            Assert.DoesNotContain("S44.G03.00.001", ip);
            Assert.Contains("S45.G01.00.001.001", ip);
            Assert.DoesNotContain("S45.G01.00.001.001", irc);
            Assert.Contains("S90.G01.00.001,'37'", tds);
        }

        [Fact]
        public void MessageOfAnotherTypeIsReturnedAsRead()
        {
            // Carriage returns are dropped and outer whitespace is trimmed on both sides so line
            // endings do not count; the TDS block is compared after its opening tag is cut off.
            string read = File.ReadAllText(_data("dadsu-02.txt"), Iso).Replace("\r", "").Trim();
            string result = _split(_data("dadsu-02.txt")).Replace("\r", "");
            Assert.Equal(read, _block(result, "DADSU_TDS").Substring("<DADSU_TDS>".Length).Trim());
            Assert.DoesNotContain("DADSU_IRC", result);
        }

        private class Field : RubriqueDonnee
        {
            public Field(RubriqueGroupe parent, SxxBase rule) : base(parent, rule) { }
        }

        /// <summary>A declaration made of every field of the rules, valued from a DADS-U file.</summary>
        private class Declaration : DADSUBase
        {
            private readonly Dictionary<string, string> _values;
            /// <summary>
            /// Group code that _add builds twice wherever it appears, giving two sibling groups
            /// with the same fields and values.
            /// </summary>
            public string Twice;

            public Declaration(Dictionary<string, string> values)
            {
                _values = values;
                Version = VersionDADSU_Cahier.V01X06;
            }

            public override DateTime DebutPeriode { get { return new DateTime(2026, 1, 1); } }
            public override DateTime FinPeriode { get { return new DateTime(2026, 12, 31); } }
            public override PeriodiciteDADSU_Cahier Periodicite { get { return PeriodiciteDADSU_Cahier.Annuelle; } }
            public override TypeDeclarationDADSU_Cahier TypeDeclaration { get { return TypeDeclarationDADSU_Cahier.Normale; } }
            public override MessageDADSU_Cahier MessageInitial { get { return MessageDADSU_Cahier.Complete; } }

            private void _add(SxxGroupe group, RubriqueGroupe parent)
            {
                // Only the top-level group goes into the generated tree list; every other node
                // hangs below its parent.
                RubriqueGroupe node = new RubriqueGroupe(this, parent, group, DebutPeriode, FinPeriode);
                if (parent == null) ListeRubriquesGenerees_Arbre.Add(node);
                foreach (SxxBase child in group.Enfants)
                {
                    // Data rules become fields and group rules recurse; a child whose code equals
                    // Twice must be a group, and it is added a second time right after the first.
                    if (child is SxxDonnee) new Field(node, child); else _add((SxxGroupe)child, node);
                    if (child.Numero == Twice) _add((SxxGroupe)child, node);
                }
            }

            protected override void GenereNoeudsDADSU(SxxGroupe noeud) { _add(noeud, null); }

            /// <summary>Fields of rules the cahier leaves out, added to the activity period.</summary>
            public string[] Rules = new string[0];

            protected override void PrepareGenerationDADSU()
            {
                XmlDocument xml = new XmlDocument();
                foreach (string numero in Rules)
                {
                    XmlElement element = xml.CreateElement("Rubrique");
                    element.SetAttribute("Numero", numero);
                    element.SetAttribute("TypeRubrique", "D");
                    element.SetAttribute("LongueurMin", "1");
                    element.SetAttribute("LongueurMax", "50");
                    Activator.CreateInstance(typeof(SxxDonnee).Assembly.GetType("AlteTra.CalculsDADSU.Cahier." + numero.Replace('.', '_')),
                        ListeRubriquesCahierTechnique.FindByNumero("S40.G01.00"), element);
                }
            }

            protected override void ChargerDonnees(MessageDADSU_Cahier message)
            {
                foreach (RubriqueDonnee field in ListeDonnees_PourMessageEtLecture_APlat(message))
                {
                    string value;
                    // Fields whose code is not in the dictionary keep whatever value they had; the
                    // dictionary is only read.
                    if (_values.TryGetValue(field.Numero, out value)) field.Valeur = value;
                }
            }

            /// <summary>
            /// Does nothing, so saving a declaration here writes nothing.
            /// </summary>
            public override void SauvegarderDonnees(MessageDADSU_Cahier message) { }
        }

        [Fact]
        public void ChecksReportAMandatoryFieldThatIsAbsent()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(_data("dadsu-01.txt"), Iso))
            {
                string[] parts = line.Split(new[] { ',' }, 2);
                values[parts[0]] = parts[1].Substring(1, parts[1].Length - 2);
            }
            values.Remove("S30.G01.00.002");

            Declaration declaration = new Declaration(values);
            declaration.Charger(null, MessageDADSU_Cahier.Complete);
            // Valider's result is expected to be 1, matching the single field in error found
            // below.
            Assert.Equal(1, declaration.Valider(null, null, MessageDADSU_Cahier.Complete));

            List<string> inError = new List<string>();
            foreach (RubriqueBase field in DADSUBaseHelper.GetListeRubriques_PourAffichage_APlat(declaration, MessageDADSU_Cahier.Complete, true))
            {
                // Only data fields count; group entries are skipped even when they hold errors.
                if (field is RubriqueDonnee && field.NbErreurs > 0) inError.Add(field.Numero + " " + field.MessageErreur);
            }
            Assert.Single(inError);
            Assert.StartsWith("S30.G01.00.002 La rubrique [Nom de famille:S30.G01.00.002] est obligatoire", inError[0]);
        }

        private static Dictionary<string, string> _values()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(_data("dadsu-01.txt"), Iso))
            {
                string[] parts = line.Split(new[] { ',' }, 2);
                values[parts[0]] = parts[1].Substring(1, parts[1].Length - 2);
            }
            return values;
        }

        private static List<string> _inError(Declaration declaration)
        {
            declaration.Charger(null, MessageDADSU_Cahier.Complete);
            declaration.Valider(null, null, MessageDADSU_Cahier.Complete);
            List<string> inError = new List<string>();
            foreach (RubriqueBase field in DADSUBaseHelper.GetListeRubriques_PourAffichage_APlat(declaration, MessageDADSU_Cahier.Complete, true))
            {
                // A field is listed once however many errors it has, in display order, so a
                // duplicated group shows its code twice.
                if (field is RubriqueDonnee && field.NbErreurs > 0) inError.Add(field.Numero);
            }
            return inError;
        }

        [Fact]
        public void ChecksReportASurnameEndingWithAHyphen()
        {
            Dictionary<string, string> values = _values();
            // Only the surname changes, so a trailing hyphen is the one error.
            values["S30.G01.00.002"] = "DUPONT-";
            Assert.Equal(new[] { "S30.G01.00.002" }, _inError(new Declaration(values)));
        }

        [Fact]
        public void ChecksReportTwoContributionsWithTheSameKeys()
        {
            Dictionary<string, string> values = _values();
            values["S45.G05.00.001"] = "01";
            // With Twice naming the S45.G05.00 group, both copies carry the same value, and each
            // copy's field is reported.
            Assert.Equal(new[] { "S45.G05.00.001", "S45.G05.00.001" }, _inError(new Declaration(values) { Twice = "S45.G05.00" }));
        }

        [Fact]
        public void ChecksTakeTheNirIndicatorBesideAnEmptyPlaceOfBirth()
        {
            Dictionary<string, string> values = _values();
            values.Remove("S30.G01.00.010");
            values["S30.G01.00.011"] = "99";
            // Removing one field and setting its neighbour to 99 leaves no field in error.
            Assert.Empty(_inError(new Declaration(values)));
        }

        [Fact]
        public void ChecksReportAnActivityCodeEqualToTheCompanys()
        {
            Dictionary<string, string> values = _values();
            values["S40.G40.00.063.001"] = "6201Z";
            values["S40.G40.00.066.001"] = "6201Z";
            string[] rules = { "S40.G40.00.063.001", "S40.G40.00.066.001" };
            // Rules adds the two activity-code fields the cahier lacks; equal values flag only the
            // second field, and a different value clears it.
            Assert.Equal(new[] { "S40.G40.00.066.001" }, _inError(new Declaration(values) { Rules = rules }));
            values["S40.G40.00.066.001"] = "6202A";
            Assert.Empty(_inError(new Declaration(values) { Rules = rules }));
        }

        [Fact]
        public void ChecksReportAFundFieldGivenWithoutItsFundCode()
        {
            Dictionary<string, string> values = _values();
            values["S40.G10.05.012.006"] = "1";
            string[] rules = { "S40.G10.05.012.001", "S40.G10.05.012.006" };
            // The fund field alone is flagged until its fund code is given.
            Assert.Equal(new[] { "S40.G10.05.012.006" }, _inError(new Declaration(values) { Rules = rules }));
            values["S40.G10.05.012.001"] = "02";
            Assert.Empty(_inError(new Declaration(values) { Rules = rules }));
        }

        [Theory]
        [InlineData("180012A004123", "15011980", true)]
        [InlineData("180012B004123", "15011980", true)]
        [InlineData("1700120004123", "15011970", true)]
        [InlineData("1670196004123", "15011967", true)]
        [InlineData("1800120004123", "15011980", false)]
        [InlineData("180012A004123", "15011975", false)]
        public void ChecksTakeTheCorsicanDepartmentOfABeneficiaryAfterItsBirthYear(string nir, string birth, bool valid)
        {
            Dictionary<string, string> values = _values();
            values["S45.G10.00.002"] = nir;
            values["S45.G10.00.006"] = birth;
            List<string> inError = _inError(new Declaration(values) { Rules = new[] { "S45.G10.00.002", "S45.G10.00.006" } });
            // Only the NIR field can be flagged. The same letter-bearing NIR passes with the later
            // of its two birth dates and fails with the earlier one, and a digit-only NIR fails
            // beside the later date that the letter forms pass with.
            Assert.Equal(valid ? new string[0] : new[] { "S45.G10.00.002" }, inError);
        }

        [Fact]
        public void FlatDisplayHoldsTheFieldsOfNestedGroups()
        {
            Declaration declaration = new Declaration(_values());
            declaration.Charger(null, MessageDADSU_Cahier.Complete);
            List<string> shown = new List<string>();
            // Affichage_APlat with false lists fields under nested groups, such as one in an S44
            // subgroup, but not the group codes themselves.
            foreach (RubriqueBase field in declaration.Affichage_APlat(MessageDADSU_Cahier.Complete, false)) shown.Add(field.Numero);
            Assert.Contains("S30.G01.00.002", shown);
            Assert.Contains("S44.G03.05.002", shown);
            Assert.DoesNotContain("S30.G01.00", shown);
        }
    }
}
