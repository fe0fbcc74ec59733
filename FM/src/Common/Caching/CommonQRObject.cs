/*
 * Plain field bag that TopicCache.GetTopics reads to choose the topics for one object.
 */
using FM.Service;
namespace FM.Common.Caching
{
	public class CommonQRObject
	{
		public CyvaNixObjectTypeEnum type;
		public string RoomCategory;
		public int ClassificationMasterID;
		public string ClassificationName;
		public int BuildingMasterId;

	}
}
