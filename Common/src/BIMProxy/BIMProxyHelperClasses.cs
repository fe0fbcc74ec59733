/*
 * Plain data holders for building, model, drawing, level, room, element and site information, plus
 * the response envelopes that group them. The types have only public fields and no behaviour, so
 * every field reads as zero, false, null or DateTime.MinValue until a caller or serializer fills
 * it. Types link to each other in two ways: by embedding, as when a ViewBuilding holds a
 * ViewBuildingStatusInfo or a ViewDrawing holds a ViewDrawingGeoInfo that holds a
 * ViewUVTransformation, and by integer or string ids such as BaseID, FragmentID or
 * LevelExternalID. Several fields are marked DataMember(IsRequired = false).
 */
namespace BIMProxy
{
    using System;
    using System.Collections.Generic;

    #region Ressource Classes

    /// <summary>
    /// Four doubles giving lower and upper bounds on two axes. Nothing here checks that XMin is at
    /// most XMax, so an unfilled instance is a zero-size box at the origin.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class AppAABS
    {
        public double XMin;
        public double XMax;
        public double YMin;
        public double YMax;
    }

    /// <summary>
    /// A tree node whose Children list nests more items of the same type. A leaf left at its
    /// defaults has a null Children list, so code walking the tree must test for null as well as
    /// for an empty list.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class DrawingHierarchyItem
    {
        // For all
        public int BuildingBaseID;
        /// <summary>
        /// Both ids are plain ints, so 0 is their unset value. Drawing is filled only for custom
        /// drawings, per the comment above, and otherwise stays null.
        /// </summary>
        public int DrawingID;

        // Specifically for custom drawings
        public ViewDrawing Drawing;

        // Universal
        public DrawingHierarchyTypeEnum Type;
        public string Header;
        public string Label;
        public List<DrawingHierarchyItem> Children;
        /// <summary>
        /// A string key in the same style as ViewDrawing.LevelExternalID and ViewLevel.ExternalID.
        /// </summary>
        public string LevelExternalID;
    }

    /// <summary>
    /// Can carry a file inline as FileData bytes or point to it with FileURL. Nothing here makes
    /// exactly one of them set, so readers must cope with either, both or neither.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class NamedFile
    {
        public string FileName;
        public byte[] FileData;
        public string FileURL;
    }

    /// <summary>
    /// Ready, WorkingOnIt and PropertiesReady are independent flags, so any combination can be
    /// expressed. Models stays null until a list is assigned.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseBuilding3D
    {
        public List<ResponseBuilding3DModel> Models;
        public bool Ready;
        public bool WorkingOnIt;
        public bool PropertiesReady;

        /// <summary>
        /// IsRequired = false marks this member as optional to a data-contract serializer. When it
        /// is absent, it keeps the int default of 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public int ModelCacheVersion;
    }

    /// <summary>
    /// One entry of ResponseBuilding3D.Models: its source ids, file name and path, plus integer and
    /// coordinate offsets.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseBuilding3DModel
    {
        public int UploadID;
        public int BaseModelID;
        public string FileName;
        public string Path;
        public int IDOffset;

        /// <summary>
        /// The coordinate offsets, MeshIDOffset and DC3Size are all optional members. A payload
        /// without them leaves 0, which for an offset means no shift.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public double OffsetX;
        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public double OffsetY;
        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public double OffsetZ;

        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public int MeshIDOffset;

        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public int DC3Size;
    }

    /// <summary>
    /// Two independent string lists. Nothing ties a sub-discipline entry to a discipline, either by
    /// position or by key.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ResponseDrawingDisciplines
    {
        public List<string> Disciplines;
        public List<string> SubDisciplines;
    }

    /// <summary>
    /// Count is nullable, so "no total given" (null) is distinct from a total of 0. It is a
    /// separate field from Elements, and nothing keeps it equal to Elements.Count.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseElements
    {
        public int? Count;
        public List<ViewElement> Elements;
    }

    /// <summary>
    /// Intersects is kept as its own flag. A point of (0, 0, 0) alone cannot tell a miss from a hit
    /// at the origin.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseIntersectElement
    {
        public bool Intersects;
        public double WorldX;
        public double WorldY;
        public double WorldZ;
    }

    /// <summary>
    /// Pairs a polygon list with one ViewUVTransformation shared by all of them. ResponseRoom uses
    /// the same shape for rooms.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponsePolygon
    {
        public List<ViewPolygon> Polygons;
        public ViewUVTransformation Poly2Site;
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseRoom
    {
        public List<ViewRoom> Rooms;
        public ViewUVTransformation Room2Site;
    }

    /// <summary>
    /// One property name with its list of values. Duplicate values are not prevented.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SearchableProperty
    {
        public string Name;
        public List<string> Values;
    }

    /// <summary>
    /// BoundingVolume and GISPolygon are strings, not AppAABS or other structured types, so their
    /// format is decided wherever they are built or parsed. PublishedDate is nullable, so null is a
    /// value distinct from any date.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewBuilding
    {
        public int ID;
        public int BaseID;

        public string Name;
        public int Revision;
        public DateTime? PublishedDate;

        public string CachePath;
        public string BoundingVolume;
        public BuildingConstructionTypeEnum ConstructionType;
        public string GISPolygon;
        public int BuildingTransformID;
        public bool Contains3D;
        /// <summary>
        /// A nested object that is null until set, so it must be checked before its flags are read.
        /// </summary>
        public ViewBuildingStatusInfo Status;
    }

    /// <summary>
    /// The full model record. ViewBuildingModelLight repeats ID, BaseID, Type, Revision, FileName
    /// and the upload fields, adds LatestBuildingID, and drops everything else.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewBuildingModel
    {
        public int ID;
        public int BaseID;

        public string ExternalID;
        public string Name;
        public FileTypeEnum Type;
        public int Revision;
        public string FileName;
        public string UploadedByUserEMail;
        public DateTime? UploadedDate;
        /// <summary>
        /// A single string rather than a list; its format is set by whatever writes it.
        /// </summary>
        public string Parameters;
        public List<ViewFragment> Fragments;

        // Details
        public int NumRooms;

        /// <summary>
        /// Pairs a status enum with free-text detail.
        /// </summary>
        public ViewBuildingModelStatusEnum ProcessingStatus;
        public string StatusDetail;
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewBuildingModelLight
    {
        public int ID;
        public int BaseID;

        public FileTypeEnum Type;
        public int Revision;
        /// <summary>
        /// Nullable, so null is distinct from an id of 0.
        /// </summary>
        public int? LatestBuildingID;
        public string FileName;
        public string UploadedByUserEMail;
        public DateTime? UploadedDate;
    }

    /// <summary>
    /// AutoPublishDate and ProcessingETA are nullable, so their absence shows as null rather than
    /// as DateTime.MinValue.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewBuildingStatusInfo
    {
        public bool Modified;
        public bool CacheComplete;

        public DateTime? AutoPublishDate;
        public BuildingStatusEnum BuildingStatus;
        public DateTime? ProcessingETA;
        public string StatusDetail;
    }

    /// <summary>
    /// GISTransform is held as text. Measurable is a flag that ViewDrawingGeoInfo also carries.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewBuildingTransform
    {
        public int ID;
        public string Name;

        public string GISTransform;
        public bool Measurable;
    }

    /// <summary>
    /// ID is an int key and ExternalID a string key. FragmentID is an int reference in the same
    /// style as ViewFragment.ID. Geometry is null until set.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewDrawing
    {
        public int ID;
        public string ExternalID;

        public string Name;
        public string Number;
        public string LevelExternalID;
        public DrawingTypeEnum Type;
        public bool Hidden;
        public string Discipline;
        public string SubDiscipline;
        public bool Approved;
        public int FragmentID;

        public ViewDrawingGeoInfo Geometry;
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewDrawingGeoInfo
    {
        public string CachePath;
        public bool Measurable;

        /// <summary>
        /// Uses the same ViewUVTransformation type as Room2Site and Poly2Site in the response
        /// envelopes.
        /// </summary>
        public ViewUVTransformation Drawing2Site;
    }

    /// <summary>
    /// U, V, W and H are doubles with no range check here. DrawingID and BuildingID are optional
    /// members, and because BuildingID is nullable, null stays distinct from 0.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewDrawingLink
    {
        public double U;
        public double V;
        public double W;
        public double H;
        public string LinkExternalID;

        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public int DrawingID;

        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public int? BuildingID;
    }

    /// <summary>
    /// The numeric geometry fields are float, unlike the double fields in the other types here, so
    /// they hold only about seven significant digits.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewElement
    {
        public string Name;
        public string CategoryName;
        public float MinY;
        public float MaxY;
        public float CenterX;
        public float CenterZ;
        public float SizeX;
        public float SizeZ;
        public float Rotation;
        public int RenderColor;

        // Provided by Native Properties - May Not Exist
        public string ExternalID;
        /// <summary>
        /// Tag and ElementID are optional members; a missing ElementID reads as 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public string Tag;
        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public int ElementID;
        public string FileName;
        /// <summary>
        /// A non-nullable DateTime, so an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime FileUploaded;
        public string BimID;
        public List<ViewElementParameter> ElementProperties;
        public List<ViewElementViewElementReference> References;
    }

    /// <summary>
    /// Icon holds raw bytes inline and is null when nothing was assigned.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewElementFilter
    {
        public int ID;
        public int BaseBuildingID;

        public string Name;
        public string Descriptor;
        public Byte[] Icon;
    }

    /// <summary>
    /// Value is kept as a string next to separate Type, Unit and DisplayUnitType strings, so any
    /// conversion to numbers happens outside this type.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewElementParameter
    {
        public string Name;
        public string Value;
        public string Unit;

        public string Type;
        public string DisplayUnitType;
    }

    /// <summary>
    /// Presents an element as three key/value lists, each null until filled.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewElementUI
    {
        public string Name;
        public string ExternalID;
        public int RenderColor;
        public List<ViewElementUIKeyValue> NativesProperties;
        public List<ViewElementUIKeyValue> Properties;
        public List<ViewElementUIKeyValue> References;
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewElementUIKeyValue
    {
        public string Key;
        public string Value;
    }
    
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewElementViewElementReference
    {
        public string Name;
        public string Value;
        public ViewElementViewElementReferenceReferenceTypeEnum Type;
    }

    /// <summary>
    /// UploadedDate here is non-nullable, unlike ViewBuildingModel.UploadedDate, so an unset date
    /// reads as DateTime.MinValue.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewFragment
    {
        public int ID;

        public int SizePolygons;
        public int RoomCount;
        public int Revision;
        public string ContentMD5;
        public string GeometrySelection;
        public int BaseID;
        public string PackagePath;
        public bool IsDeletable;
        public string FileName;
        public string UploadedByUserEMail;
        public DateTime UploadedDate;
    }

    /// <summary>
    /// Elevation and GrossPolygonID are nullable, so a missing elevation is null rather than 0,
    /// which would look like a real height. DrawingExternalIDs refers to drawings by their
    /// ExternalID strings.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewLevel
    {
        public int ID;

        public string Name;
        public string ExternalID;

        public Double? Elevation;
        public bool Has3D;
        public bool HasGPS;
        public int? GrossPolygonID;
        public double CameraOffset;
        public int BuildingID;
        public string CachePath;

        public List<string> DrawingExternalIDs;
    }

    /// <summary>
    /// The nullable ids let an entry exist without a user, building or model. The name strings are
    /// kept alongside the ids.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewLog
    {
        public LogActivityTypeEnum Activity;
        public DateTime Time;
        public int SiteID;
        public string Message;
        public int? UserID;
        public int? BuildingID;
        public int? BuildingModelID;
        public string BuildingOriginalName;
        public string BuildingModelOriginalName;
        public string UserEMail;
    }

    /// <summary>
    /// Keyed by the pair BuildingModelID and BuildingID. The transform itself is an XML string.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewModelTransform
    {
        public int BuildingModelID;
        public int BuildingID;

        public string TransformationXML;
        public bool Surroundings;
    }

    /// <summary>
    /// Triangles holds geometry as a single string whose encoding is not defined here.
    /// OriginalElevation is nullable, while Area is not.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewPolygon
    {
        public string Name;
        public string Triangles;
        public Double? OriginalElevation;
        public double Area;

        // Provided by Native Properties - May Not Exist
        public string ExternalID;
    }

    /// <summary>
    /// MinElevation and MaxElevation are each nullable. Nothing here requires both to be set or
    /// MinElevation to be at most MaxElevation.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewRoom
    {
        public string DisplayName;
        public string Name;
        public string RoomNumber;
        public string ExternalID;
        public string BimID;
        public double Area;
        public Double? MinElevation;
        public Double? MaxElevation;
        public string Triangles;
        public List<ViewRoomParameter> Parameters;  
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewRoomParameter
    {
        public string Value;
        public string Name;
        public string UnitType;
        public string Unit;
    }

    /// <summary>
    /// Site-wide settings: the Max fields are int limits, the bool fields switch features on and
    /// off, and RenderingMode and DrawingListMode are raw ints rather than enums.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewSite
    {
        public int ID;
        public string Name;

        public bool IsMetric;
        public int MaxBuildingPolygons;
        public int MaxFloorPoints;
        public int MaxDrawings;
        public bool HasPeeling;
        public bool HasElements;
        public bool AutoPublishing;
        public bool DrawingApproval;
        public int RenderingMode;
        public bool NewTransformPerBuilding;
        public string ElementIDProperty;
        public string RoomIDProperty;

        /// <summary>
        /// Optional member, so a payload without it yields 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = false)] 
        public int DrawingListMode;
    }

    /// <summary>
    /// One rights entry, linked to its site by SiteID.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewSiteRights
    {
        public int ID;
        public int SiteID;

        public bool IsAdmin;
        public string Description;
        public string ProjectName;
        public string Password;
        public ApplicationTypeEnum Application;
        public string ApplicationTag;
    }

    /// <summary>
    /// An Origin and two direction vectors, UVec and VVec, each null until set.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewUVTransformation
    {
        public ViewUVTransformationVec3 Origin;
        public ViewUVTransformationVec3 UVec;
        public ViewUVTransformationVec3 VVec;
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)] 
    public class ViewUVTransformationVec3
    {
        public double X;
        public double Y;
        public double Z;
    }
    #endregion
}
