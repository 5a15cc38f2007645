/*
 * Plain holder that groups a payment type code with a report name, a file name and a record
 * length, all kept as unparsed strings.
 */
namespace PluginViewer.CFONB
{
	public class BkECServiceType
	{
		public string TypeMDP;
        public string Rapport;
        public string FileName;
        public string Longueur;

        public BkECServiceType()
        { }


        public BkECServiceType(string type, string rapport, string fileName, string longueur)
        {
            TypeMDP = type;
            Rapport = rapport;
            FileName = fileName;
            Longueur = longueur;
        }
	}
}
