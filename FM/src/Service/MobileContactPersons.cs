/*
 * Holds two lists of MobileContactPerson: contact persons and supplier contact persons.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class MobileContactPersons
	{
		public List<MobileContactPerson> ContactPersons { get; set; }
		public List<MobileContactPerson> SupplierContactPersons { get; set; }
	}
}
