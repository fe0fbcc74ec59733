/*
 * SQLite row for a help-desk request: an object given by master ID and type, a topic, a
 * description, an image path, place text and a complaint flag.
 */
using System;
using SQLite;

namespace HelpDesk.Models
{
    public class Request
    {
        /// <summary>
        /// SQLite assigns ID on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int ObjectdFmMasterID { get; set; }
        public int ObjectFmType { get; set; }
        public int TopicMasterID { get; set; }
        public string Description { get; set; }
        public string ImagePath { get; set; }
        public string PlaceDescription { get; set; }
        public bool IsComplaint { get; set; }
        public string GUID { get; set; }

        /// <summary>
        /// The parameterless constructor, which sqlite-net needs to build rows, leaves GUID null;
        /// the other constructor stamps a new GUID.
        /// </summary>
        public Request()
        {
        }

        public Request(int fmMasterID, int fmType, int topicMasterID, string description, string imagePath, string placeDescription, bool isComplaint)
        {
            GUID = Guid.NewGuid().ToString();
            ObjectdFmMasterID = fmMasterID;
            ObjectFmType = fmType;
            TopicMasterID = topicMasterID;
            Description = description;
            ImagePath = imagePath;
            PlaceDescription = placeDescription;
            IsComplaint = isComplaint;
        }
    }
}
