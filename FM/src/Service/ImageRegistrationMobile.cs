/*
 * ImageRegistrationMobile is an empty class with no members.
 */
namespace FM.Service
{
	public class ImageRegistrationMobile
	{
	}
}
