/*
 * Title, description and video link of one service level entry, shown by
 * ServiceLevelItemViewModel.
 */
namespace HelpDesk.Models
{
    public class ServiceLevelItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string VideoLink { get; set; }

        public ServiceLevelItem()
        {
        }
    }
}
