/*
 * Holds a facility's name and id, both null until set, with no checks.
 * EdiStatusDetailContainer.Facilities holds an array of these.
 */
namespace Eai.Services.Declarations.Model.Declaration
{
    public class EdiFacilityContainer
    {
        private string _facilityName;
        private string _facilityId;

        public EdiFacilityContainer()
        {

        }
        public string FacilityName
        {
            set { _facilityName = value; }
            get { return _facilityName; }
        }

        public string FacilityId
        {
            get { return _facilityId; }
            set { _facilityId = value; }
        }
    }
}
