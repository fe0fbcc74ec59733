/*
 * SQLite row for a topic: an auto-incremented local ID alongside its master ID, names, description
 * and classification master ID.
 */
using SQLite;

namespace HelpDesk.Models
{
    class Topic
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int CyvaNixObjectType { get; set; }
        public int MasterID { get; set; }
        public string MatchName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int ClassificationMasterID { get; set; }
    }
}
