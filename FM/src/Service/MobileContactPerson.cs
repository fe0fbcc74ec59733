/*
 * A contact person: name, title, company name and ID, section ID, description, e-mail, phone
 * number and contact type.
 */
namespace FM.Service
{
	public class MobileContactPerson
	{
		public int MasterID { get; set; }
		public string Name { get; set; }
		public string Title { get; set; }
		public string Company { get; set; }
		public int CompanyMasterID { get; set; }
		public int SectionMasterID { get; set; }
		public string Description { get; set; }
		public string Email { get; set; }
		public string PhoneNumber { get; set; }
		public ContactTypeEnum ContactType { get; set; }
	}
}
