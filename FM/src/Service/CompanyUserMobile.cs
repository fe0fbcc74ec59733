/*
 * CompanyUserMobile has no members; it is only a type name.
 */
namespace FM.Service
{
	public class CompanyUserMobile
	{
	}
}
