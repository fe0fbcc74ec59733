/*
 * Turns building outlines into map positions and groups them into a tree of clusters for map
 * display. A MapEntry reduces one outline to a center and a bounding box. A first-level MapCluster
 * starts from one entry and grows through AddMapEntry, while a higher-level cluster wraps other
 * clusters through AddChildCluster. Each add goes through UpdateCoords, which recomputes the
 * center, the combined box and the zoom. GetContainedBounds lets callers skip past wrapper
 * clusters that hold a single child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Calbedex.Shared.Geometry2D;
using FM.Service;
using Xamarin.Forms;

namespace FM.Controls
{
    public class MapEntry
    {
        public int ID;
        public String Name;
        public List<Double2> Coordinates;
        public MapPosition Bounds;
        public CyvaNixObjectTypeEnum ObjectType;
        public double MinLon;
        public double MaxLon;
        public double MinLat;
        public double MaxLat;

        /// <summary>
        /// X is read as latitude and Y as longitude. The coordinate list must be non-empty, because
        /// LINQ Max and Min throw on an empty sequence. The center is the plain mean of the points.
        /// </summary>
        public MapEntry(String name, int id, List<Double2> coordinates)
        {
            ID = id;
            Name = name;
            Coordinates = coordinates;

            var center = new Double2(Coordinates.Sum(x => x.X) / Coordinates.Count, Coordinates.Sum(x => x.Y) / Coordinates.Count);

            MaxLat = Coordinates.Max(x => x.X);
            MinLat = Coordinates.Min(x => x.X);
            MaxLon = Coordinates.Max(x => x.Y);
            MinLon = Coordinates.Min(x => x.Y);
            Bounds = new MapPosition(center, MapPosition.ZoomFromLatLongSpan(MinLat, MaxLat, MinLon, MaxLon));
        }
    }

    public class MapCluster
    {
        private List<MapCluster> Children = new List<MapCluster>();
        private double LatitudeSum = 0;
        private double LongitudeSum = 0;
        /// <summary>
        /// The extremes start at the opposite limits, so the first UpdateCoords call takes the
        /// child's box unchanged.
        /// </summary>
        private double MinLon = double.MaxValue, MaxLon = double.MinValue, MinLat = double.MaxValue, MaxLat = double.MinValue;
        /// <summary>
        /// ChildCount counts direct adds and is the divisor for the center. BuildingCount sums
        /// entries through every level of nested clusters.
        /// </summary>
        private int ChildCount = 0;
        public int BuildingCount;
        public MapPosition Bounds;
        private bool IsFirstLevelCluster;
        private double ClusteringZoomLevel;
        private bool OnlyContainsOneFirstLevelCluster;

        public MapCluster(MapEntry mapEntry, double clusteringZoomLevel)
        {
            IsFirstLevelCluster = true;
            ClusteringZoomLevel = clusteringZoomLevel;
            AddMapEntry(mapEntry);
        }

        /// <summary>
        /// Entries added this way are not put into Children, so a first-level cluster keeps an
        /// empty Children list.
        /// </summary>
        public void AddMapEntry(MapEntry mapEntry)
        {
            ChildCount++;
            BuildingCount++;
            UpdateCoords(mapEntry.Bounds, mapEntry.MinLat, mapEntry.MaxLat, mapEntry.MinLon, mapEntry.MaxLon);

        }

        public MapCluster(MapCluster childCluster, double clusteringZoomLevel)
        {
            ClusteringZoomLevel = clusteringZoomLevel;
            AddChildCluster(childCluster);
        }

        public void AddChildCluster(MapCluster childCluster)
        {
            Children.Add(childCluster);
            ChildCount++;
            BuildingCount += childCluster.BuildingCount;
            var childBounds = childCluster.Bounds;
            UpdateCoords(childBounds, childCluster.MinLat, childCluster.MaxLat, childCluster.MinLon, childCluster.MaxLon);
        }

        void UpdateCoords(MapPosition childBounds, double childMinLat, double childMaxLat, double childMinLon, double childMaxLon)
        {
            LatitudeSum += childBounds.Center.X;
            LongitudeSum += childBounds.Center.Y;
            // The center is the unweighted mean of the child centers. For example, children
            // centered at X 10 and 20 give 15, even if one of them holds many more buildings.
            var center = new Double2() { X = LatitudeSum / ChildCount, Y = LongitudeSum / ChildCount };
            MinLat = Math.Min(MinLat, childMinLat);
            MaxLat = Math.Max(MaxLat, childMaxLat);
            MinLon = Math.Min(MinLon, childMinLon);
            MaxLon = Math.Max(MaxLon, childMaxLon);

            // The zoom fitted to the combined span is lowered by 0.3.
            Bounds = new MapPosition(center, MapPosition.ZoomFromLatLongSpan(MinLat, MaxLat, MinLon, MaxLon) - 0.3f);

            // This is recomputed on every add by walking the whole subtree.
            OnlyContainsOneFirstLevelCluster = GetFirstLevelClusterCount(this) == 1;

            // First-level clusters, and wrappers around exactly one of them, never get a zoom
            // below ClusteringZoomLevel.
            if (IsFirstLevelCluster || OnlyContainsOneFirstLevelCluster)
            {
                Bounds.ZoomLevel = Math.Max(ClusteringZoomLevel, Bounds.ZoomLevel);
            }
        }

        /// <summary>
        /// The recursion stops at first-level clusters. Their Children are always empty, so a
        /// first-level cluster counts 0 for itself.
        /// </summary>
        int GetFirstLevelClusterCount(MapCluster mapCluster)
        {
            int count = 0;
            foreach (MapCluster child in mapCluster.Children)
            {
                if (child.IsFirstLevelCluster)
                    count++;
                else
                    count += GetFirstLevelClusterCount(child);
            }
            return count;
        }



        /// <summary>
        /// Follows a chain of single-child clusters down to the lowest one. A cluster with zero or
        /// several children returns its own Bounds.
        /// </summary>
        public MapPosition GetContainedBounds()
        {
            if (Children.Count == 1)
                return Children[0].GetContainedBounds();
            return Bounds;
        }
    }

    public class BuildingMapSelection
    {
        public MapEntry Entry;
        public Double2? MapPosition;
    }
}
