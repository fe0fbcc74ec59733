/*
 * Carries an organisation's structure: sections, users, companies, service agreements under the
 * name ServiceContracts, accounts, projects, priorities and work-order types as plain strings,
 * employees of the own company and a language string.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class ResponseOrganisationStructure
	{
		public List<Section> Sections { get; set; }
		public List<SectionUser> Users { get; set; }
		public List<RPC_Company> Companies { get; set; }
		public List<RPC_ServiceAgreement> ServiceContracts { get; set; }
		public List<RPC_Account> Accounts { get; set; }
		public List<RPC_Project> Projects { get; set; }
		public List<string> Priorities { get; set; }
		public List<string> WorkOrderTypes { get; set; }
		public List<CompanyUserMobile> OwnCompanyEmployees { get; set; }
		public string Language { get; set; }
	}
}
