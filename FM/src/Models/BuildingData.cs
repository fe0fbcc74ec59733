/*
 * Holds the data loaded for one building: its levels, drawings, models and per-level room sets. It
 * resolves links between them by drawing external ID, fragment ID and elevation. It fetches rooms
 * per level through a BIMProxy client and caches them in Rooms, with at most one RoomData per
 * level ID, since AddRooms replaces any earlier set for that level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calbedex.Shared.Geometry3D;
using BIMProxy;

namespace FM.Models
{
    public class BuildingData
    {
        public ViewBuilding Building { get; set; }

        public BuildingStatusEnum Status { get; set; }

        public List<ViewLevel> Levels { get; set; }

        public List<ViewDrawing> Drawings { get; set; }

        public List<ViewBuildingModel> Models { get; set; }

        public List<BIMProxy.DrawingHierarchyItem> DrawingHierarchy { get; set; }

        public List<RoomData> Rooms { get; set; }

        public ViewBuildingModel GetBuildingModel(ViewDrawing drawing)
        {
            if (drawing == null)
                return null;

            // Returns the first model with a fragment whose ID matches the drawing's FragmentID.
            // It returns null when Models is null or nothing matches.
            return Models?.FirstOrDefault(m => m.Fragments.Any(f => f.ID == drawing.FragmentID));
        }

        public ViewBuildingModel GetBuildingModel(string drawingExternalID)
        {
            var drawing = GetDrawing(drawingExternalID);
            return GetBuildingModel(drawing);
        }

        public ViewDrawing GetDrawing(string drawingExternalID)
        {
            return Drawings?.FirstOrDefault(x => x.ExternalID == drawingExternalID);
        }

        public ViewLevel GetLevel(ViewDrawing drawing)
        {
            // An empty LevelExternalID, or the value "0", means the drawing has no level.
            if (drawing == null || String.IsNullOrEmpty(drawing.LevelExternalID) || drawing.LevelExternalID == "0")
                return null;

            return Levels?.FirstOrDefault(x => x.ExternalID == drawing.LevelExternalID);
        }

        public ViewLevel GetLevel(string drawingExternalID)
        {
            var drawing = GetDrawing(drawingExternalID);
            return GetLevel(drawing);
        }

        /// <summary>
        /// Expects Levels sorted by rising Elevation and not null. It returns the level strictly
        /// below eye.Y when the next level is strictly above it. For example, with elevations 0, 3
        /// and 6, an eye.Y of 4 gives the level at 3, while an eye.Y of exactly 3 returns null. The
        /// top level has no upper limit.
        /// </summary>
        public ViewLevel GetLevel(Double3 eye)
        { 
            for (int i = 0; i < Levels.Count; i++)
            {
                if (eye.Y > Levels[i].Elevation)
                {
                    if (i >= Levels.Count - 1 ||
                        eye.Y < Levels[i + 1].Elevation)
                    {
                        return Levels[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Overwrites the client's AllCompleted handler and then requests rooms for every placed
        /// level. Request errors are ignored, and each response replaces that level's cached set.
        /// </summary>
        public void GetRooms(BIMProxy.ProxyClient bimClient, Action callback)
        {
            bimClient.AllCompleted = delegate
            {
                callback?.Invoke();
            };

            foreach (ViewLevel level in Levels ?? new List<ViewLevel>())
            {
                if (level.IsPlaced())
                {
                    bimClient.BeginRoomGetForLevel(level.ID, (e, x) => { }, r =>
                    {
                        AddRooms(level, r);
                    });
                }
            }
        }

        /// <summary>
        /// The callback may run twice: once right away with the cached set, then again with the
        /// server result. It receives null if the request fails. Unplaced levels get only the
        /// cached set.
        /// </summary>
        public void GetRooms(BIMProxy.ProxyClient bimClient, ViewLevel level, Action<RoomData> callback, bool includeCachedRooms, bool includeFromServer)
        {
            if (includeCachedRooms)
            {
                var roomCache = Rooms?.FirstOrDefault(x => x.LevelID == level.ID);
                if (roomCache != null)
                {
                    callback(roomCache);
                }
            }

            if (includeFromServer && level.IsPlaced())
            {
                bimClient.BeginRoomGetForLevel(level.ID, (e, x) => { callback(null); }, r =>
                {
                    var roomData = AddRooms(level, r);

                    callback(roomData);
                });
            }
        }

        private RoomData AddRooms(ViewLevel level, ResponseRoom r)
        {
            if (Rooms == null)
            {
                Rooms = new List<RoomData>();
            }

            Rooms.RemoveAll(x=>x.LevelID == level.ID);
            var roomData = new RoomData()
            {
                Rooms = r.Rooms,
                Room2Site = r.Room2Site,
                LevelID = level.ID
            };

            Rooms.Add(roomData);
            return roomData;
        }
    }

    public class RoomData
    {
        public List<ViewRoom> Rooms { get; set; }

        public ViewUVTransformation Room2Site { get; set; }

        public int LevelID { get; set; }
    }

    public static class BIMExtensions
    {
        public static bool IsPlaced(this ViewLevel level)
        {
            // An unplaced level is marked by a NaN elevation. Reading Value throws if Elevation
            // has no value at all.
            return !double.IsNaN(level.Elevation.Value);
        }
    }
}
