namespace FM.Service
{
	public class ResponsePMReport
	{
	}
}
