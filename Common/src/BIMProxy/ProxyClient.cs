/*
 * Wraps a command-style remote interface in typed C# methods, where each operation becomes a named
 * command carrying its parameters as named arguments. Every command starts in NewCommand, which
 * adds the protocol version plus the auth string and site-rights ID given to the constructor. As a
 * result, all calls on one instance share those credentials. Most operations come in three forms,
 * and each form sends the same command string with the same arguments. The blocking form calls
 * SendCommandXml and the Task form awaits SendCommandXmlAsync, and both read the result from the
 * returned element with the inherited serializer. The Begin form passes the built command, an
 * error handler and a typed callback to BeginSendCommandBoxed. Each call builds its own command
 * and keeps nothing between calls, so the shown code requires no order between them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Calbedex.Shared.Xml;
using CalbedexID.ClientLib.RPC;

namespace BIMProxy {
	#pragma warning disable 1591
	/// <summary>
	/// The public methods here are thin wrappers over the BaseClient transport members, and they
	/// differ only in command name, arguments and result type. The three ReUpload members are the
	/// only virtual ones. They throw instead of sending anything, so that operation is usable only
	/// through a derived class that overrides them.
	/// </summary>
	public class ProxyClient : BaseClient {
		/// <summary>
		/// Sent as the "auth" argument of every command built by NewCommand. It is stored exactly
		/// as passed to the constructor, with no check, so a null or empty value still goes out
		/// with each call. It is protected, so a derived class can replace it, and the new value
		/// applies to commands built afterwards.
		/// </summary>
		protected string _auth;
		/// <summary>
		/// Sent as the "siteRightsID" argument of every command. SiteRightsGet and
		/// SiteRightsForUser add no arguments of their own, so this value and _auth are all those
		/// two commands carry besides the version.
		/// </summary>
		protected int _siteRightsID;
		/// <summary>
		/// Passed to each new CommandBuilder as its version. This is a field initializer, so it is
		/// already 2 before the BaseClient constructor runs. It is read every time NewCommand runs,
		/// so a derived class that changes it affects only commands built after the change.
		/// </summary>
		protected int _version = 2;
		/// <summary>
		/// The service URL is handed straight to the BaseClient constructor, which runs before this
		/// body. _version already holds 2 at that point, but _auth and _siteRightsID are still at
		/// their defaults (null and 0) until the two assignments below have run.
		/// </summary>
		public ProxyClient(string auth, int siteRightsID, string serviceurl) : base(serviceurl) {
			_auth = auth;
			_siteRightsID = siteRightsID;
		}
		/// <summary>
		/// Builds the starting point shared by every operation: a fresh builder named after the
		/// command, stamped with _version, with the two credential arguments already added. For
		/// example, BuildingGet(42) produces a builder for "BuildingGet" at version 2 whose
		/// arguments are auth, siteRightsID and then buildingID = 42, in that order. The method
		/// returns the builder so callers can chain their own arguments onto it.
		/// </summary>
		protected BaseClient.CommandBuilder NewCommand(string name) {
			// A new builder per call keeps the arguments of one command from ever appearing in
			// another, even when the same method is called repeatedly.
			BaseClient.CommandBuilder bld = new BaseClient.CommandBuilder(name, _version);
			// The credentials are added before any caller argument, so in every command they come
			// first and the operation's own arguments follow in the order each wrapper chains
			// them.
			bld.AddArgumentSimple("auth", _auth);
			bld.AddArgumentSimple("siteRightsID", _siteRightsID);
			return bld;
		}

		/// <summary>
		/// The enum parameter goes through AddArgument while the int and string go through
		/// AddArgumentSimple. That split holds across this class: enums, nullable values, lists,
		/// byte arrays and AppAABS always use AddArgument, and int, bool, float, double and string
		/// values always use AddArgumentSimple. Keep to this split when adding parameters.
		/// </summary>
		public ViewBuilding BuildingAdd(int siteID, string name, BuildingConstructionTypeEnum type) {
			XElement response = SendCommandXml(NewCommand("BuildingAdd").AddArgumentSimple("siteID", siteID).AddArgumentSimple("name", name).AddArgument("type", type));
			// Every typed wrapper ends with this same read. It asks the inherited serializer for a
			// value of the wanted type, using the names "Value" and "Response" against the
			// returned element and Serializer.GetDBNull() as the third argument, then casts the
			// result. If GetValue yields null, a cast to a reference type passes it on, so callers
			// of such methods should expect a possible null.
			return (ViewBuilding) serializer.GetValue(typeof (ViewBuilding), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Void wrappers keep the returned element in a local but never read it. The method's only
		/// outcome is therefore whether SendCommandXml returns normally or throws, and any
		/// exception reaches the caller unchanged because nothing here catches it.
		/// </summary>
		public void BuildingDelete(int buildingID) {
			XElement response = SendCommandXml(NewCommand("BuildingDelete").AddArgumentSimple("buildingID", buildingID));
		}

		/// <summary>
		/// Sends only the building ID after the credentials. For example, BuildingGet(42) carries
		/// auth, siteRightsID and buildingID = 42, and the reply is cast to ViewBuilding.
		/// </summary>
		public ViewBuilding BuildingGet(int buildingID) {
			XElement response = SendCommandXml(NewCommand("BuildingGet").AddArgumentSimple("buildingID", buildingID));
			return (ViewBuilding) serializer.GetValue(typeof (ViewBuilding), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Adds the initiate flag after the building ID. The result is read as ResponseBuilding3D
		/// rather than one of the View types, using the same "Value" and "Response" names as every
		/// other read.
		/// </summary>
		public ResponseBuilding3D BuildingGet3D(int buildingID, bool initiate) {
			XElement response = SendCommandXml(NewCommand("BuildingGet3D").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("initiate", initiate));
			return (ResponseBuilding3D) serializer.GetValue(typeof (ResponseBuilding3D), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The ID goes out under the name "buildingBaseID", not "buildingID". Although both are
		/// plain ints, an ID meant for BuildingGet cannot be swapped in here without the command
		/// receiving it under the other name.
		/// </summary>
		public ViewBuilding BuildingGetByBaseID(int buildingBaseID, bool published) {
			XElement response = SendCommandXml(NewCommand("BuildingGetByBaseID").AddArgumentSimple("buildingBaseID", buildingBaseID).AddArgumentSimple("published", published));
			return (ViewBuilding) serializer.GetValue(typeof (ViewBuilding), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Returns the whole list in one reply, with no paging arguments. The cast is to
		/// List&lt;ViewBuilding&gt; exactly, so a value of any other list type would raise
		/// InvalidCastException here instead of being converted.
		/// </summary>
		public List<ViewBuilding> BuildingGetForSite(int siteID, bool published, bool fillStatus) {
			XElement response = SendCommandXml(NewCommand("BuildingGetForSite").AddArgumentSimple("siteID", siteID).AddArgumentSimple("published", published).AddArgumentSimple("fillStatus", fillStatus));
			return (List<ViewBuilding>) serializer.GetValue(typeof (List<ViewBuilding>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Unlike most wrappers, the ID is not the first argument. The command carries name, type,
		/// buildingID and externalID in parameter order, and the FileTypeEnum value uses
		/// AddArgument like every enum in this class.
		/// </summary>
		public ViewBuildingModel BuildingModelAdd(string name, FileTypeEnum type, int buildingID, string externalID) {
			XElement response = SendCommandXml(NewCommand("BuildingModelAdd").AddArgumentSimple("name", name).AddArgument("type", type).AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("externalID", externalID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Same shape as BuildingModelAdd, but with a buildingTransformID in place of the building
		/// ID. The command string must match its spelling exactly, including "Seperate"; changing
		/// the text changes which command is sent.
		/// </summary>
		public ViewBuildingModel BuildingModelAddSeperate(string name, FileTypeEnum type, int buildingTransformID, string externalID) {
			XElement response = SendCommandXml(NewCommand("BuildingModelAddSeperate").AddArgumentSimple("name", name).AddArgument("type", type).AddArgumentSimple("buildingTransformID", buildingTransformID).AddArgumentSimple("externalID", externalID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Single lookup by model ID. BuildingModelLightGet takes the same argument under the same
		/// name but asks for a different command and result type.
		/// </summary>
		public ViewBuildingModel BuildingModelGet(int buildingModelID) {
			XElement response = SendCommandXml(NewCommand("BuildingModelGet").AddArgumentSimple("buildingModelID", buildingModelID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The skipDrawings flag is sent as a plain bool after the building ID. The list is cast to
		/// List&lt;ViewBuildingModel&gt; with no filtering on this side.
		/// </summary>
		public List<ViewBuildingModel> BuildingModelGetForBuilding(int buildingID, bool skipDrawings) {
			XElement response = SendCommandXml(NewCommand("BuildingModelGetForBuilding").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("skipDrawings", skipDrawings));
			return (List<ViewBuildingModel>) serializer.GetValue(typeof (List<ViewBuildingModel>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Looks up a model through a drawing ID rather than a model ID. The argument name
		/// "drawingID" matches the one used by the drawing commands below.
		/// </summary>
		public ViewBuildingModel BuildingModelGetFromDrawing(int drawingID) {
			XElement response = SendCommandXml(NewCommand("BuildingModelGetFromDrawing").AddArgumentSimple("drawingID", drawingID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Takes a model base ID under the name "buildingModelBaseID". BuildingModelRestore and
		/// BuildingModelSetDeleted name their base ID "baseBuildingModelID" instead, so these
		/// argument names are not interchangeable.
		/// </summary>
		public ViewBuildingModel BuildingModelGetLatestByBaseID(int buildingModelBaseID) {
			XElement response = SendCommandXml(NewCommand("BuildingModelGetLatestByBaseID").AddArgumentSimple("buildingModelBaseID", buildingModelBaseID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Same argument as BuildingModelGet, but the result is read as ViewBuildingModelLight.
		/// </summary>
		public ViewBuildingModelLight BuildingModelLightGet(int buildingModelID) {
			XElement response = SendCommandXml(NewCommand("BuildingModelLightGet").AddArgumentSimple("buildingModelID", buildingModelID));
			return (ViewBuildingModelLight) serializer.GetValue(typeof (ViewBuildingModelLight), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Site-wide list of the light model type, selected only by site ID.
		/// </summary>
		public List<ViewBuildingModelLight> BuildingModelLightGetForSite(int siteID) {
			XElement response = SendCommandXml(NewCommand("BuildingModelLightGetForSite").AddArgumentSimple("siteID", siteID));
			return (List<ViewBuildingModelLight>) serializer.GetValue(typeof (List<ViewBuildingModelLight>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Sends the base ID as "baseBuildingModelID" and reads back a full ViewBuildingModel.
		/// </summary>
		public ViewBuildingModel BuildingModelRestore(int baseBuildingModelID) {
			XElement response = SendCommandXml(NewCommand("BuildingModelRestore").AddArgumentSimple("baseBuildingModelID", baseBuildingModelID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Sends no command at all: on this class every call throws a plain System.Exception.
		/// Handlers written for NotImplementedException will not catch it. Only a derived class
		/// that overrides this virtual method can make the operation work.
		/// </summary>
		public virtual ViewBuildingModel BuildingModelReUpload(int buildingModelID, List<NamedFile> files) {
			throw new Exception("The function BuildingModelReUpload must be manually implemented");
		}

		/// <summary>
		/// The counterpart of BuildingModelRestore, using the same "baseBuildingModelID" argument
		/// name. It returns nothing, so success is just the absence of an exception.
		/// </summary>
		public void BuildingModelSetDeleted(int baseBuildingModelID) {
			XElement response = SendCommandXml(NewCommand("BuildingModelSetDeleted").AddArgumentSimple("baseBuildingModelID", baseBuildingModelID));
		}

		/// <summary>
		/// Carries nine arguments in this order: buildingModelID, geometrySelection, dwgs,
		/// unitScale, colors, roomXML, visiblelayers, cullbox, is3D. The file list, the layer list
		/// and the AppAABS box go through AddArgument. The float scale and the roomXML string go as
		/// simple values and are not checked or parsed here.
		/// </summary>
		public ViewBuildingModel BuildingModelUploadDWG(int buildingModelID, string geometrySelection, List<NamedFile> dwgs, float unitScale, bool colors, string roomXML, List<string> visiblelayers, AppAABS cullbox, bool is3D) {
			XElement response = SendCommandXml(NewCommand("BuildingModelUploadDWG").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgument("dwgs", dwgs).AddArgumentSimple("unitScale", unitScale).AddArgumentSimple("colors", colors).AddArgumentSimple("roomXML", roomXML).AddArgument("visiblelayers", visiblelayers).AddArgument("cullbox", cullbox).AddArgumentSimple("is3D", is3D));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Both fileData and fileURL are always added, whatever their values. Nothing here checks
		/// that exactly one is given, so sending both, or neither, is left to whatever receives the
		/// command.
		/// </summary>
		public ViewBuildingModel BuildingModelUploadIFC(int buildingModelID, string geometrySelection, string fileName, byte[] fileData, string fileURL, bool processRooms, string roomNameProperty, string roomNumberProperty) {
			XElement response = SendCommandXml(NewCommand("BuildingModelUploadIFC").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgumentSimple("fileName", fileName).AddArgument("fileData", fileData).AddArgumentSimple("fileURL", fileURL).AddArgumentSimple("processRooms", processRooms).AddArgumentSimple("roomNameProperty", roomNameProperty).AddArgumentSimple("roomNumberProperty", roomNumberProperty));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Uses the same five arguments, in the same order, as BuildingModelUploadPaper. The two
		/// differ only in the command string, so keep them in step when changing either.
		/// </summary>
		public ViewBuildingModel BuildingModelUploadImage(int buildingModelID, string geometrySelection, string fileName, byte[] fileData, string fileURL) {
			XElement response = SendCommandXml(NewCommand("BuildingModelUploadImage").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgumentSimple("fileName", fileName).AddArgument("fileData", fileData).AddArgumentSimple("fileURL", fileURL));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Shares its argument list with BuildingModelUploadImage. The byte array goes through
		/// AddArgument and the other four values through AddArgumentSimple.
		/// </summary>
		public ViewBuildingModel BuildingModelUploadPaper(int buildingModelID, string geometrySelection, string fileName, byte[] fileData, string fileURL) {
			XElement response = SendCommandXml(NewCommand("BuildingModelUploadPaper").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgumentSimple("fileName", fileName).AddArgument("fileData", fileData).AddArgumentSimple("fileURL", fileURL));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Publishing is switched with two separate commands, this one and BuildingPublish, rather
		/// than one command with a flag. Each sends only the building ID.
		/// </summary>
		public void BuildingNoPublish(int buildingID) {
			XElement response = SendCommandXml(NewCommand("BuildingNoPublish").AddArgumentSimple("buildingID", buildingID));
		}

		/// <summary>
		/// The pair of BuildingNoPublish. It returns nothing, and the reply element is not read.
		/// </summary>
		public void BuildingPublish(int buildingID) {
			XElement response = SendCommandXml(NewCommand("BuildingPublish").AddArgumentSimple("buildingID", buildingID));
		}

		/// <summary>
		/// Sends the building ID only and returns as soon as SendCommandXml does. The blocking wait
		/// covers only sending the command and getting its reply.
		/// </summary>
		public void BuildingStartProcessing(int buildingID) {
			XElement response = SendCommandXml(NewCommand("BuildingStartProcessing").AddArgumentSimple("buildingID", buildingID));
		}

		/// <summary>
		/// Single lookup by transform ID, cast to ViewBuildingTransform.
		/// </summary>
		public ViewBuildingTransform BuildingTransformGet(int buildingTransformID) {
			XElement response = SendCommandXml(NewCommand("BuildingTransformGet").AddArgumentSimple("buildingTransformID", buildingTransformID));
			return (ViewBuildingTransform) serializer.GetValue(typeof (ViewBuildingTransform), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// All transforms for a site, returned as one list.
		/// </summary>
		public List<ViewBuildingTransform> BuildingTransformGetForSite(int siteID) {
			XElement response = SendCommandXml(NewCommand("BuildingTransformGetForSite").AddArgumentSimple("siteID", siteID));
			return (List<ViewBuildingTransform>) serializer.GetValue(typeof (List<ViewBuildingTransform>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The gisTransform string is passed through unparsed after the name. Any format rules for
		/// it are enforced elsewhere, not here.
		/// </summary>
		public void BuildingTransformUpdate(int buildingTransformID, string name, string gisTransform) {
			XElement response = SendCommandXml(NewCommand("BuildingTransformUpdate").AddArgumentSimple("buildingTransformID", buildingTransformID).AddArgumentSimple("name", name).AddArgumentSimple("gisTransform", gisTransform));
		}

		/// <summary>
		/// GISPolygon and boundingVolume are plain strings, passed through as given. All four
		/// values are sent on every call, since no overload leaves any of them out.
		/// </summary>
		public void BuildingUpdate(int buildingID, string name, string GISPolygon, string boundingVolume) {
			XElement response = SendCommandXml(NewCommand("BuildingUpdate").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("name", name).AddArgumentSimple("GISPolygon", GISPolygon).AddArgumentSimple("boundingVolume", boundingVolume));
		}

		/// <summary>
		/// Sends only the drawing ID. Several lookups below take an approved flag as an argument,
		/// and this is the one command here that sends no such flag.
		/// </summary>
		public void DrawingApprove(int drawingID) {
			XElement response = SendCommandXml(NewCommand("DrawingApprove").AddArgumentSimple("drawingID", drawingID));
		}

		/// <summary>
		/// The building ID is nullable, so it goes through AddArgument. For example, DrawingGet(5,
		/// null) still adds a "buildingID" argument with a null value instead of leaving it out;
		/// how that null is encoded is up to the builder.
		/// </summary>
		public ViewDrawing DrawingGet(int drawingID, int? buildingID) {
			XElement response = SendCommandXml(NewCommand("DrawingGet").AddArgumentSimple("drawingID", drawingID).AddArgument("buildingID", buildingID));
			return (ViewDrawing) serializer.GetValue(typeof (ViewDrawing), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Reads a ResponseDrawingDisciplines for the whole site, selected by site ID alone.
		/// </summary>
		public ResponseDrawingDisciplines DrawingGetDisciplinesForSite(int siteID) {
			XElement response = SendCommandXml(NewCommand("DrawingGetDisciplinesForSite").AddArgumentSimple("siteID", siteID));
			return (ResponseDrawingDisciplines) serializer.GetValue(typeof (ResponseDrawingDisciplines), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Adds includeGeometry and approved, in that order, after the building ID. Both are plain
		/// bools, so each call sends them explicitly with no default.
		/// </summary>
		public List<ViewDrawing> DrawingGetForBuilding(int buildingID, bool includeGeometry, bool approved) {
			XElement response = SendCommandXml(NewCommand("DrawingGetForBuilding").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("includeGeometry", includeGeometry).AddArgumentSimple("approved", approved));
			return (List<ViewDrawing>) serializer.GetValue(typeof (List<ViewDrawing>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The model-level version of DrawingGetForBuilding. It has the approved flag but no
		/// includeGeometry argument.
		/// </summary>
		public List<ViewDrawing> DrawingGetForBuildingModel(int buildingModelID, bool approved) {
			XElement response = SendCommandXml(NewCommand("DrawingGetForBuildingModel").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("approved", approved));
			return (List<ViewDrawing>) serializer.GetValue(typeof (List<ViewDrawing>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The lookup is keyed by a base building ID plus an external ID string, and narrowed by
		/// the published and approved flags. A null externalID is passed through unchanged.
		/// </summary>
		public ViewDrawing DrawingGetFromExternalIDBaseBuilding(int buildingBaseID, string externalID, bool published, bool approved) {
			XElement response = SendCommandXml(NewCommand("DrawingGetFromExternalIDBaseBuilding").AddArgumentSimple("buildingBaseID", buildingBaseID).AddArgumentSimple("externalID", externalID).AddArgumentSimple("published", published).AddArgumentSimple("approved", approved));
			return (ViewDrawing) serializer.GetValue(typeof (ViewDrawing), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Site-wide version of the external-ID lookup. It has no published flag, only approved.
		/// </summary>
		public ViewDrawing DrawingGetFromExternalIDSite(int siteID, string externalID, bool approved) {
			XElement response = SendCommandXml(NewCommand("DrawingGetFromExternalIDSite").AddArgumentSimple("siteID", siteID).AddArgumentSimple("externalID", externalID).AddArgumentSimple("approved", approved));
			return (ViewDrawing) serializer.GetValue(typeof (ViewDrawing), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Returns the placement info as a raw string. The matching setter,
		/// DrawingSetPlacementInfo, sends it back under the name "transformationXml".
		/// </summary>
		public string DrawingGetPlacementInfo(int drawingID) {
			XElement response = SendCommandXml(NewCommand("DrawingGetPlacementInfo").AddArgumentSimple("drawingID", drawingID));
			return (string) serializer.GetValue(typeof (string), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Only buildingBaseID is nullable here and uses AddArgument; the site ID and the three
		/// flags are simple. The result is a flat List&lt;DrawingHierarchyItem&gt; as cast here,
		/// whatever nesting the items carry themselves.
		/// </summary>
		public List<DrawingHierarchyItem> DrawingHierarchyGet(int siteID, int? buildingBaseID, bool published, bool contractSingleChildren, bool fillDrawings) {
			XElement response = SendCommandXml(NewCommand("DrawingHierarchyGet").AddArgumentSimple("siteID", siteID).AddArgument("buildingBaseID", buildingBaseID).AddArgumentSimple("published", published).AddArgumentSimple("contractSingleChildren", contractSingleChildren).AddArgumentSimple("fillDrawings", fillDrawings));
			return (List<DrawingHierarchyItem>) serializer.GetValue(typeof (List<DrawingHierarchyItem>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The command string starts with a lowercase letter and has to stay exactly as written. It
		/// also names its IDs "buildingBaseId" and "drawingId", with a lowercase "d", unlike the
		/// "buildingBaseID" and "drawingID" spelling used elsewhere in this class.
		/// </summary>
		public List<DrawingHierarchyItem> drawingHierarchyGetForDrawingMappingDialog(int siteID, int? buildingBaseId, int? drawingId, bool isSiteMap) {
			XElement response = SendCommandXml(NewCommand("drawingHierarchyGetForDrawingMappingDialog").AddArgumentSimple("siteID", siteID).AddArgument("buildingBaseId", buildingBaseId).AddArgument("drawingId", drawingId).AddArgumentSimple("isSiteMap", isSiteMap));
			return (List<DrawingHierarchyItem>) serializer.GetValue(typeof (List<DrawingHierarchyItem>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Another lowercase command name, taking only the site ID. It returns the same item type
		/// as DrawingHierarchyGet.
		/// </summary>
		public List<DrawingHierarchyItem> drawingHierarchyGetForSiteMappingDialog(int siteID) {
			XElement response = SendCommandXml(NewCommand("drawingHierarchyGetForSiteMappingDialog").AddArgumentSimple("siteID", siteID));
			return (List<DrawingHierarchyItem>) serializer.GetValue(typeof (List<DrawingHierarchyItem>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The trailing "2" is part of the command string itself. approvedTargets is a separate
		/// argument name from the approved flag used by the other drawing lookups.
		/// </summary>
		public List<ViewDrawingLink> DrawingLinkGetForDrawing2(int drawingID, bool approvedTargets) {
			XElement response = SendCommandXml(NewCommand("DrawingLinkGetForDrawing2").AddArgumentSimple("drawingID", drawingID).AddArgumentSimple("approvedTargets", approvedTargets));
			return (List<ViewDrawingLink>) serializer.GetValue(typeof (List<ViewDrawingLink>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The transformation text is sent as a simple string and not checked here. The reply is
		/// ignored, so only an exception signals failure.
		/// </summary>
		public void DrawingSetPlacementInfo(int drawingID, string transformationXml) {
			XElement response = SendCommandXml(NewCommand("DrawingSetPlacementInfo").AddArgumentSimple("drawingID", drawingID).AddArgumentSimple("transformationXml", transformationXml));
		}

		/// <summary>
		/// All eight drawing values go out on every call, with the type enum via AddArgument.
		/// Because no argument is ever left out, a caller that means to change one field still has
		/// to supply the others.
		/// </summary>
		public ViewDrawing DrawingUpdate(int drawingID, string name, string number, string discipline, string subDiscipline, string levelExternalID, DrawingTypeEnum type, bool hidden) {
			XElement response = SendCommandXml(NewCommand("DrawingUpdate").AddArgumentSimple("drawingID", drawingID).AddArgumentSimple("name", name).AddArgumentSimple("number", number).AddArgumentSimple("discipline", discipline).AddArgumentSimple("subDiscipline", subDiscipline).AddArgumentSimple("levelExternalID", levelExternalID).AddArgument("type", type).AddArgumentSimple("hidden", hidden));
			return (ViewDrawing) serializer.GetValue(typeof (ViewDrawing), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The icon bytes go through AddArgument, as every byte array in this class does. The
		/// descriptor is a plain string.
		/// </summary>
		public ViewElementFilter ElementFilterAdd(int baseBuildingID, string name, string descriptor, byte[] icon) {
			XElement response = SendCommandXml(NewCommand("ElementFilterAdd").AddArgumentSimple("baseBuildingID", baseBuildingID).AddArgumentSimple("name", name).AddArgumentSimple("descriptor", descriptor).AddArgument("icon", icon));
			return (ViewElementFilter) serializer.GetValue(typeof (ViewElementFilter), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The result is read as a byte array, not a typed view.
		/// ElementFilterApplyDescriptorUnpacked returns List&lt;uint&gt; for a descriptor instead
		/// of a filter ID.
		/// </summary>
		public byte[] ElementFilterApply(int buildingID, int filterID) {
			XElement response = SendCommandXml(NewCommand("ElementFilterApply").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("filterID", filterID));
			return (byte[]) serializer.GetValue(typeof (byte[]), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Same as ElementFilterApply, except the filter is given inline as a descriptor string
		/// instead of a stored filter ID.
		/// </summary>
		public byte[] ElementFilterApplyDescriptor(int buildingID, string descriptor) {
			XElement response = SendCommandXml(NewCommand("ElementFilterApplyDescriptor").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("descriptor", descriptor));
			return (byte[]) serializer.GetValue(typeof (byte[]), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Takes the same arguments as ElementFilterApplyDescriptor, under a different command
		/// name, and reads a List&lt;uint&gt; instead of bytes.
		/// </summary>
		public List<uint> ElementFilterApplyDescriptorUnpacked(int buildingID, string descriptor) {
			XElement response = SendCommandXml(NewCommand("ElementFilterApplyDescriptorUnpacked").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("descriptor", descriptor));
			return (List<uint>) serializer.GetValue(typeof (List<uint>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Lists filters by base building ID, under the argument name "baseBuildingID".
		/// </summary>
		public List<ViewElementFilter> ElementFilterGetForBaseBuilding(int baseBuildingID) {
			XElement response = SendCommandXml(NewCommand("ElementFilterGetForBaseBuilding").AddArgumentSimple("baseBuildingID", baseBuildingID));
			return (List<ViewElementFilter>) serializer.GetValue(typeof (List<ViewElementFilter>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Reads one ViewElementFilter for a site. ElementFilterSetSiteBase writes it as a
		/// descriptor string.
		/// </summary>
		public ViewElementFilter ElementFilterGetSiteBase(int siteID) {
			XElement response = SendCommandXml(NewCommand("ElementFilterGetSiteBase").AddArgumentSimple("siteID", siteID));
			return (ViewElementFilter) serializer.GetValue(typeof (ViewElementFilter), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Removes by filter ID. The reply is not read.
		/// </summary>
		public void ElementFilterRemove(int filterID) {
			XElement response = SendCommandXml(NewCommand("ElementFilterRemove").AddArgumentSimple("filterID", filterID));
		}

		/// <summary>
		/// Sends the site ID and descriptor as simple values and returns nothing.
		/// </summary>
		public void ElementFilterSetSiteBase(int siteID, string descriptor) {
			XElement response = SendCommandXml(NewCommand("ElementFilterSetSiteBase").AddArgumentSimple("siteID", siteID).AddArgumentSimple("descriptor", descriptor));
		}

		/// <summary>
		/// The colour list goes through AddArgument. An empty list and a null list are both passed
		/// on as given, since nothing here checks either.
		/// </summary>
		public List<ViewElement> ElementPropertiesGet(int buildingID, List<int> renderColors, bool includeProperties) {
			XElement response = SendCommandXml(NewCommand("ElementPropertiesGet").AddArgumentSimple("buildingID", buildingID).AddArgument("renderColors", renderColors).AddArgumentSimple("includeProperties", includeProperties));
			return (List<ViewElement>) serializer.GetValue(typeof (List<ViewElement>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Uses a base building ID and a list of external ID strings in place of a building ID and
		/// colours. The list is passed through without deduplication.
		/// </summary>
		public List<ViewElement> ElementPropertiesGetFromExternalID(int baseBuildingID, List<string> externalIDs, bool includeProperties) {
			XElement response = SendCommandXml(NewCommand("ElementPropertiesGetFromExternalID").AddArgumentSimple("baseBuildingID", baseBuildingID).AddArgument("externalIDs", externalIDs).AddArgumentSimple("includeProperties", includeProperties));
			return (List<ViewElement>) serializer.GetValue(typeof (List<ViewElement>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The UI variant of the external-ID lookup. It drops includeProperties and returns
		/// ViewElementUI items.
		/// </summary>
		public List<ViewElementUI> ElementPropertiesGetFromExternalIDUI(int baseBuildingID, List<string> externalIDs) {
			XElement response = SendCommandXml(NewCommand("ElementPropertiesGetFromExternalIDUI").AddArgumentSimple("baseBuildingID", baseBuildingID).AddArgument("externalIDs", externalIDs));
			return (List<ViewElementUI>) serializer.GetValue(typeof (List<ViewElementUI>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The UI variant of ElementPropertiesGet, without the includeProperties flag.
		/// </summary>
		public List<ViewElementUI> ElementPropertiesGetUI(int buildingID, List<int> renderColors) {
			XElement response = SendCommandXml(NewCommand("ElementPropertiesGetUI").AddArgumentSimple("buildingID", buildingID).AddArgument("renderColors", renderColors));
			return (List<ViewElementUI>) serializer.GetValue(typeof (List<ViewElementUI>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// countOnly is sent as a plain bool next to the list of wanted properties. Whatever it
		/// changes in the reply is read through the same single ResponseElements cast either way.
		/// </summary>
		public ResponseElements ElementSearch(int buildingID, string descriptor, bool countOnly, List<string> properties) {
			XElement response = SendCommandXml(NewCommand("ElementSearch").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("descriptor", descriptor).AddArgumentSimple("countOnly", countOnly).AddArgument("properties", properties));
			return (ResponseElements) serializer.GetValue(typeof (ResponseElements), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Two independent flags, includeNative and includeValueSuggestions, are sent after the
		/// building ID.
		/// </summary>
		public List<SearchableProperty> ElementSearchableProperties(int buildingID, bool includeNative, bool includeValueSuggestions) {
			XElement response = SendCommandXml(NewCommand("ElementSearchableProperties").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("includeNative", includeNative).AddArgumentSimple("includeValueSuggestions", includeValueSuggestions));
			return (List<SearchableProperty>) serializer.GetValue(typeof (List<SearchableProperty>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Keyed by an upload base ID, a name used by no other command in this class.
		/// </summary>
		public void FragmentDelete(int baseUploadID) {
			XElement response = SendCommandXml(NewCommand("FragmentDelete").AddArgumentSimple("baseUploadID", baseUploadID));
		}

		/// <summary>
		/// The ray goes out as six separate doubles, not as a vector object. For example, origin
		/// (0, 0, 1.5) and direction (1, 0, 0) become originX = 0, originY = 0, originZ = 1.5, dirX
		/// = 1, dirY = 0, dirZ = 0. The direction is not normalised here.
		/// </summary>
		public ResponseIntersectElement IntersectElement(int buildingID, int elementColor, double originX, double originY, double originZ, double dirX, double dirY, double dirZ) {
			XElement response = SendCommandXml(NewCommand("IntersectElement").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("elementColor", elementColor).AddArgumentSimple("originX", originX).AddArgumentSimple("originY", originY).AddArgumentSimple("originZ", originZ).AddArgumentSimple("dirX", dirX).AddArgumentSimple("dirY", dirY).AddArgumentSimple("dirZ", dirZ));
			return (ResponseIntersectElement) serializer.GetValue(typeof (ResponseIntersectElement), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Creates a level from a building ID and name and returns the new ViewLevel.
		/// </summary>
		public ViewLevel LevelAdd(int buildingID, string name) {
			XElement response = SendCommandXml(NewCommand("LevelAdd").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("name", name));
			return (ViewLevel) serializer.GetValue(typeof (ViewLevel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Deletes by level ID and ignores the reply.
		/// </summary>
		public void LevelDelete(int levelID) {
			XElement response = SendCommandXml(NewCommand("LevelDelete").AddArgumentSimple("levelID", levelID));
		}

		public ViewLevel LevelGet(int levelID) {
			XElement response = SendCommandXml(NewCommand("LevelGet").AddArgumentSimple("levelID", levelID));
			return (ViewLevel) serializer.GetValue(typeof (ViewLevel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The calculate flag is sent as a plain bool after the building ID.
		/// </summary>
		public List<ViewLevel> LevelGetForBuilding(int buildingID, bool calculate) {
			XElement response = SendCommandXml(NewCommand("LevelGetForBuilding").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("calculate", calculate));
			return (List<ViewLevel>) serializer.GetValue(typeof (List<ViewLevel>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Looks a level up by external ID within one building. A missing match surfaces however
		/// GetValue reports it.
		/// </summary>
		public ViewLevel LevelGetFromExternalID(int buildingID, string externalID) {
			XElement response = SendCommandXml(NewCommand("LevelGetFromExternalID").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("externalID", externalID));
			return (ViewLevel) serializer.GetValue(typeof (ViewLevel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// elevation and grossPolyID are nullable and go through AddArgument, while name, has3D and
		/// hasGPS are simple. For example, LevelUpdate(3, "L1", null, true, false, null) still
		/// sends all six arguments, two of them null.
		/// </summary>
		public ViewLevel LevelUpdate(int levelID, string name, double? elevation, bool has3D, bool hasGPS, int? grossPolyID) {
			XElement response = SendCommandXml(NewCommand("LevelUpdate").AddArgumentSimple("levelID", levelID).AddArgumentSimple("name", name).AddArgument("elevation", elevation).AddArgumentSimple("has3D", has3D).AddArgumentSimple("hasGPS", hasGPS).AddArgument("grossPolyID", grossPolyID));
			return (ViewLevel) serializer.GetValue(typeof (ViewLevel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// page and pageSize are sent exactly as given, with no range check, so 0 or negative
		/// values reach the command unchanged. The two nullable IDs go through AddArgument and are
		/// present even when null.
		/// </summary>
		public List<ViewLog> LogGet(int page, int pageSize, int siteID, int? baseBuildingID, int? baseBuildingModelID) {
			XElement response = SendCommandXml(NewCommand("LogGet").AddArgumentSimple("page", page).AddArgumentSimple("pageSize", pageSize).AddArgumentSimple("siteID", siteID).AddArgument("baseBuildingID", baseBuildingID).AddArgument("baseBuildingModelID", baseBuildingModelID));
			return (List<ViewLog>) serializer.GetValue(typeof (List<ViewLog>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Both IDs are required plain ints. The pair names one model-and-building combination.
		/// </summary>
		public ViewModelTransform ModelTransformGet(int buildingModelID, int buildingID) {
			XElement response = SendCommandXml(NewCommand("ModelTransformGet").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID));
			return (ViewModelTransform) serializer.GetValue(typeof (ViewModelTransform), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Takes the same two arguments as ModelTransformGet and returns the resulting
		/// ViewModelTransform.
		/// </summary>
		public ViewModelTransform ModelTransformLink(int buildingModelID, int buildingID) {
			XElement response = SendCommandXml(NewCommand("ModelTransformLink").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID));
			return (ViewModelTransform) serializer.GetValue(typeof (ViewModelTransform), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The reverse of ModelTransformLink with the same arguments. It returns nothing.
		/// </summary>
		public void ModelTransformUnLink(int buildingModelID, int buildingID) {
			XElement response = SendCommandXml(NewCommand("ModelTransformUnLink").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID));
		}

		/// <summary>
		/// surroundings is a plain bool, and the transformation text is passed as a string without
		/// parsing.
		/// </summary>
		public ViewModelTransform ModelTransformUpdate(int buildingModelID, int buildingID, bool surroundings, string transformationXml) {
			XElement response = SendCommandXml(NewCommand("ModelTransformUpdate").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("surroundings", surroundings).AddArgumentSimple("transformationXml", transformationXml));
			return (ViewModelTransform) serializer.GetValue(typeof (ViewModelTransform), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The polygon ID comes first, then the building ID, and the reply is read as
		/// ResponsePolygon.
		/// </summary>
		public ResponsePolygon PolygonGet(int polygonID, int buildingID) {
			XElement response = SendCommandXml(NewCommand("PolygonGet").AddArgumentSimple("polygonID", polygonID).AddArgumentSimple("buildingID", buildingID));
			return (ResponsePolygon) serializer.GetValue(typeof (ResponsePolygon), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Reads the same ResponsePolygon type as PolygonGet, selected by building alone.
		/// </summary>
		public ResponsePolygon PolygonGetForBuilding(int buildingID) {
			XElement response = SendCommandXml(NewCommand("PolygonGetForBuilding").AddArgumentSimple("buildingID", buildingID));
			return (ResponsePolygon) serializer.GetValue(typeof (ResponsePolygon), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// One ResponseRoom type serves this lookup and the three below it. This one is keyed by
		/// building ID and external ID.
		/// </summary>
		public ResponseRoom RoomGet(int buildingID, string externalID) {
			XElement response = SendCommandXml(NewCommand("RoomGet").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("externalID", externalID));
			return (ResponseRoom) serializer.GetValue(typeof (ResponseRoom), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public ResponseRoom RoomGetForBuilding(int buildingID) {
			XElement response = SendCommandXml(NewCommand("RoomGetForBuilding").AddArgumentSimple("buildingID", buildingID));
			return (ResponseRoom) serializer.GetValue(typeof (ResponseRoom), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Keyed by model ID, unlike RoomGetForBuilding. Both read the same ResponseRoom type.
		/// </summary>
		public ResponseRoom RoomGetForBuildingModel(int buildingModelID) {
			XElement response = SendCommandXml(NewCommand("RoomGetForBuildingModel").AddArgumentSimple("buildingModelID", buildingModelID));
			return (ResponseRoom) serializer.GetValue(typeof (ResponseRoom), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public ResponseRoom RoomGetForLevel(int levelID) {
			XElement response = SendCommandXml(NewCommand("RoomGetForLevel").AddArgumentSimple("levelID", levelID));
			return (ResponseRoom) serializer.GetValue(typeof (ResponseRoom), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Returns the property names as a plain List&lt;string&gt;.
		/// </summary>
		public List<string> RoomPropertyNamesForBuilding(int buildingID) {
			XElement response = SendCommandXml(NewCommand("RoomPropertyNamesForBuilding").AddArgumentSimple("buildingID", buildingID));
			return (List<string>) serializer.GetValue(typeof (List<string>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Carries a deleted flag, so the same command is sent whether the flag is true or false.
		/// It returns the resulting ViewSite.
		/// </summary>
		public ViewSite SiteDelete(int siteID, bool deleted) {
			XElement response = SendCommandXml(NewCommand("SiteDelete").AddArgumentSimple("siteID", siteID).AddArgumentSimple("deleted", deleted));
			return (ViewSite) serializer.GetValue(typeof (ViewSite), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Single lookup by site ID.
		/// </summary>
		public ViewSite SiteGet(int siteID) {
			XElement response = SendCommandXml(NewCommand("SiteGet").AddArgumentSimple("siteID", siteID));
			return (ViewSite) serializer.GetValue(typeof (ViewSite), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Takes a site ID and description and returns the new ViewSiteRights.
		/// </summary>
		public ViewSiteRights SiteRightsAdd(int siteID, string description) {
			XElement response = SendCommandXml(NewCommand("SiteRightsAdd").AddArgumentSimple("siteID", siteID).AddArgumentSimple("description", description));
			return (ViewSiteRights) serializer.GetValue(typeof (ViewSiteRights), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The rights being removed are named "targetRightsID". They are separate from the
		/// siteRightsID that NewCommand adds to every command.
		/// </summary>
		public void SiteRightsDelete(int targetRightsID) {
			XElement response = SendCommandXml(NewCommand("SiteRightsDelete").AddArgumentSimple("targetRightsID", targetRightsID));
		}

		/// <summary>
		/// Sends no argument besides the two credentials, and returns the result as a raw string.
		/// </summary>
		public string SiteRightsForUser() {
			XElement response = SendCommandXml(NewCommand("SiteRightsForUser"));
			return (string) serializer.GetValue(typeof (string), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Reads one ViewSiteRights using only the credentials, so which rights come back depends
		/// entirely on _auth and _siteRightsID.
		/// </summary>
		public ViewSiteRights SiteRightsGet() {
			XElement response = SendCommandXml(NewCommand("SiteRightsGet"));
			return (ViewSiteRights) serializer.GetValue(typeof (ViewSiteRights), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public List<ViewSiteRights> SiteRightsGetForSite(int siteID) {
			XElement response = SendCommandXml(NewCommand("SiteRightsGetForSite").AddArgumentSimple("siteID", siteID));
			return (List<ViewSiteRights>) serializer.GetValue(typeof (List<ViewSiteRights>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// All five values are sent on every call, and the target is again named "targetRightsID",
		/// separate from this client's own siteRightsID.
		/// </summary>
		public ViewSiteRights SiteRightsUpdate(int targetRightsID, string projectName, string description, string application, string applicationTag) {
			XElement response = SendCommandXml(NewCommand("SiteRightsUpdate").AddArgumentSimple("targetRightsID", targetRightsID).AddArgumentSimple("projectName", projectName).AddArgumentSimple("description", description).AddArgumentSimple("application", application).AddArgumentSimple("applicationTag", applicationTag));
			return (ViewSiteRights) serializer.GetValue(typeof (ViewSiteRights), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The result is cast to bool, a value type, so unlike the reference-type reads it can
		/// never come back to the caller as null.
		/// </summary>
		public bool SiteRightsValidate(bool writeAccess, string tag) {
			XElement response = SendCommandXml(NewCommand("SiteRightsValidate").AddArgumentSimple("writeAccess", writeAccess).AddArgumentSimple("tag", tag));
			return (bool) serializer.GetValue(typeof (bool), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Sends seven values: the site ID, the name, three flags and two property-name strings.
		/// All are simple values, and all are sent on every call.
		/// </summary>
		public ViewSite SiteUpdate(int siteID, string name, bool isMetric, bool newTransformPerBuilding, bool autoPublishing, string elementIDProperty, string roomIDProperty) {
			XElement response = SendCommandXml(NewCommand("SiteUpdate").AddArgumentSimple("siteID", siteID).AddArgumentSimple("name", name).AddArgumentSimple("isMetric", isMetric).AddArgumentSimple("newTransformPerBuilding", newTransformPerBuilding).AddArgumentSimple("autoPublishing", autoPublishing).AddArgumentSimple("elementIDProperty", elementIDProperty).AddArgumentSimple("roomIDProperty", roomIDProperty));
			return (ViewSite) serializer.GetValue(typeof (ViewSite), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The Begin form returns right after BeginSendCommandBoxed does. Its result comes later
		/// through callback, and failures go to errorhandler with an Exception and an XElement. The
		/// result type is carried only by the callback's type argument; nothing else here names it.
		/// </summary>
		public void BeginBuildingAdd(int siteID, string name, BuildingConstructionTypeEnum type, Action<Exception, XElement> errorhandler, Action<ViewBuilding> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingAdd").AddArgumentSimple("siteID", siteID).AddArgumentSimple("name", name).AddArgument("type", type), errorhandler, callback);
		}

		/// <summary>
		/// Commands without a result take a plain Action callback, which gets no arguments and
		/// signals only that the command finished.
		/// </summary>
		public void BeginBuildingDelete(int buildingID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("BuildingDelete").AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		/// <summary>
		/// Sends the same "BuildingGet" command and arguments as the blocking form. Only the
		/// delivery of the result differs.
		/// </summary>
		public void BeginBuildingGet(int buildingID, Action<Exception, XElement> errorhandler, Action<ViewBuilding> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingGet").AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		/// <summary>
		/// The typed callback receives ResponseBuilding3D, matching the cast in the blocking form.
		/// </summary>
		public void BeginBuildingGet3D(int buildingID, bool initiate, Action<Exception, XElement> errorhandler, Action<ResponseBuilding3D> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingGet3D").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("initiate", initiate), errorhandler, callback);
		}

		public void BeginBuildingGetByBaseID(int buildingBaseID, bool published, Action<Exception, XElement> errorhandler, Action<ViewBuilding> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingGetByBaseID").AddArgumentSimple("buildingBaseID", buildingBaseID).AddArgumentSimple("published", published), errorhandler, callback);
		}

		/// <summary>
		/// The list result reaches the callback as List&lt;ViewBuilding&gt;.
		/// </summary>
		public void BeginBuildingGetForSite(int siteID, bool published, bool fillStatus, Action<Exception, XElement> errorhandler, Action<List<ViewBuilding>> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingGetForSite").AddArgumentSimple("siteID", siteID).AddArgumentSimple("published", published).AddArgumentSimple("fillStatus", fillStatus), errorhandler, callback);
		}

		public void BeginBuildingModelAdd(string name, FileTypeEnum type, int buildingID, string externalID, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelAdd").AddArgumentSimple("name", name).AddArgument("type", type).AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("externalID", externalID), errorhandler, callback);
		}

		/// <summary>
		/// Uses the same "Seperate" command string as the blocking and Task forms, and all three
		/// must stay identical.
		/// </summary>
		public void BeginBuildingModelAddSeperate(string name, FileTypeEnum type, int buildingTransformID, string externalID, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelAddSeperate").AddArgumentSimple("name", name).AddArgument("type", type).AddArgumentSimple("buildingTransformID", buildingTransformID).AddArgumentSimple("externalID", externalID), errorhandler, callback);
		}

		public void BeginBuildingModelGet(int buildingModelID, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelGet").AddArgumentSimple("buildingModelID", buildingModelID), errorhandler, callback);
		}

		/// <summary>
		/// skipDrawings is added in the same position as in the blocking form.
		/// </summary>
		public void BeginBuildingModelGetForBuilding(int buildingID, bool skipDrawings, Action<Exception, XElement> errorhandler, Action<List<ViewBuildingModel>> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelGetForBuilding").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("skipDrawings", skipDrawings), errorhandler, callback);
		}

		public void BeginBuildingModelGetFromDrawing(int drawingID, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelGetFromDrawing").AddArgumentSimple("drawingID", drawingID), errorhandler, callback);
		}

		public void BeginBuildingModelGetLatestByBaseID(int buildingModelBaseID, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelGetLatestByBaseID").AddArgumentSimple("buildingModelBaseID", buildingModelBaseID), errorhandler, callback);
		}

		public void BeginBuildingModelLightGet(int buildingModelID, Action<Exception, XElement> errorhandler, Action<ViewBuildingModelLight> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelLightGet").AddArgumentSimple("buildingModelID", buildingModelID), errorhandler, callback);
		}

		public void BeginBuildingModelLightGetForSite(int siteID, Action<Exception, XElement> errorhandler, Action<List<ViewBuildingModelLight>> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelLightGetForSite").AddArgumentSimple("siteID", siteID), errorhandler, callback);
		}

		public void BeginBuildingModelRestore(int baseBuildingModelID, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelRestore").AddArgumentSimple("baseBuildingModelID", baseBuildingModelID), errorhandler, callback);
		}

		/// <summary>
		/// Throws straight away on the calling thread. Neither errorhandler nor callback is ever
		/// invoked, so a caller relying only on those will see nothing unless it catches the
		/// exception.
		/// </summary>
		public virtual void BeginBuildingModelReUpload(int buildingModelID, List<NamedFile> files, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			throw new Exception("The function BuildingModelReUpload must be manually implemented");
		}

		public void BeginBuildingModelSetDeleted(int baseBuildingModelID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelSetDeleted").AddArgumentSimple("baseBuildingModelID", baseBuildingModelID), errorhandler, callback);
		}

		/// <summary>
		/// Chains the same nine arguments in the same order as BuildingModelUploadDWG, with
		/// errorhandler and callback added at the end.
		/// </summary>
		public void BeginBuildingModelUploadDWG(int buildingModelID, string geometrySelection, List<NamedFile> dwgs, float unitScale, bool colors, string roomXML, List<string> visiblelayers, AppAABS cullbox, bool is3D, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelUploadDWG").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgument("dwgs", dwgs).AddArgumentSimple("unitScale", unitScale).AddArgumentSimple("colors", colors).AddArgumentSimple("roomXML", roomXML).AddArgument("visiblelayers", visiblelayers).AddArgument("cullbox", cullbox).AddArgumentSimple("is3D", is3D), errorhandler, callback);
		}

		/// <summary>
		/// Like the blocking IFC upload, it sends both fileData and fileURL unchecked.
		/// </summary>
		public void BeginBuildingModelUploadIFC(int buildingModelID, string geometrySelection, string fileName, byte[] fileData, string fileURL, bool processRooms, string roomNameProperty, string roomNumberProperty, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelUploadIFC").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgumentSimple("fileName", fileName).AddArgument("fileData", fileData).AddArgumentSimple("fileURL", fileURL).AddArgumentSimple("processRooms", processRooms).AddArgumentSimple("roomNameProperty", roomNameProperty).AddArgumentSimple("roomNumberProperty", roomNumberProperty), errorhandler, callback);
		}

		public void BeginBuildingModelUploadImage(int buildingModelID, string geometrySelection, string fileName, byte[] fileData, string fileURL, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelUploadImage").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgumentSimple("fileName", fileName).AddArgument("fileData", fileData).AddArgumentSimple("fileURL", fileURL), errorhandler, callback);
		}

		public void BeginBuildingModelUploadPaper(int buildingModelID, string geometrySelection, string fileName, byte[] fileData, string fileURL, Action<Exception, XElement> errorhandler, Action<ViewBuildingModel> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingModelUploadPaper").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgumentSimple("fileName", fileName).AddArgument("fileData", fileData).AddArgumentSimple("fileURL", fileURL), errorhandler, callback);
		}

		/// <summary>
		/// A void command, so the callback is a plain Action.
		/// </summary>
		public void BeginBuildingNoPublish(int buildingID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("BuildingNoPublish").AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginBuildingPublish(int buildingID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("BuildingPublish").AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginBuildingStartProcessing(int buildingID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("BuildingStartProcessing").AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginBuildingTransformGet(int buildingTransformID, Action<Exception, XElement> errorhandler, Action<ViewBuildingTransform> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingTransformGet").AddArgumentSimple("buildingTransformID", buildingTransformID), errorhandler, callback);
		}

		public void BeginBuildingTransformGetForSite(int siteID, Action<Exception, XElement> errorhandler, Action<List<ViewBuildingTransform>> callback) {
			BeginSendCommandBoxed(NewCommand("BuildingTransformGetForSite").AddArgumentSimple("siteID", siteID), errorhandler, callback);
		}

		public void BeginBuildingTransformUpdate(int buildingTransformID, string name, string gisTransform, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("BuildingTransformUpdate").AddArgumentSimple("buildingTransformID", buildingTransformID).AddArgumentSimple("name", name).AddArgumentSimple("gisTransform", gisTransform), errorhandler, callback);
		}

		public void BeginBuildingUpdate(int buildingID, string name, string GISPolygon, string boundingVolume, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("BuildingUpdate").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("name", name).AddArgumentSimple("GISPolygon", GISPolygon).AddArgumentSimple("boundingVolume", boundingVolume), errorhandler, callback);
		}

		public void BeginDrawingApprove(int drawingID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("DrawingApprove").AddArgumentSimple("drawingID", drawingID), errorhandler, callback);
		}

		/// <summary>
		/// The nullable buildingID goes through AddArgument, as in the blocking form.
		/// </summary>
		public void BeginDrawingGet(int drawingID, int? buildingID, Action<Exception, XElement> errorhandler, Action<ViewDrawing> callback) {
			BeginSendCommandBoxed(NewCommand("DrawingGet").AddArgumentSimple("drawingID", drawingID).AddArgument("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginDrawingGetDisciplinesForSite(int siteID, Action<Exception, XElement> errorhandler, Action<ResponseDrawingDisciplines> callback) {
			BeginSendCommandBoxed(NewCommand("DrawingGetDisciplinesForSite").AddArgumentSimple("siteID", siteID), errorhandler, callback);
		}

		public void BeginDrawingGetForBuilding(int buildingID, bool includeGeometry, bool approved, Action<Exception, XElement> errorhandler, Action<List<ViewDrawing>> callback) {
			BeginSendCommandBoxed(NewCommand("DrawingGetForBuilding").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("includeGeometry", includeGeometry).AddArgumentSimple("approved", approved), errorhandler, callback);
		}

		public void BeginDrawingGetForBuildingModel(int buildingModelID, bool approved, Action<Exception, XElement> errorhandler, Action<List<ViewDrawing>> callback) {
			BeginSendCommandBoxed(NewCommand("DrawingGetForBuildingModel").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("approved", approved), errorhandler, callback);
		}

		public void BeginDrawingGetFromExternalIDBaseBuilding(int buildingBaseID, string externalID, bool published, bool approved, Action<Exception, XElement> errorhandler, Action<ViewDrawing> callback) {
			BeginSendCommandBoxed(NewCommand("DrawingGetFromExternalIDBaseBuilding").AddArgumentSimple("buildingBaseID", buildingBaseID).AddArgumentSimple("externalID", externalID).AddArgumentSimple("published", published).AddArgumentSimple("approved", approved), errorhandler, callback);
		}

		public void BeginDrawingGetFromExternalIDSite(int siteID, string externalID, bool approved, Action<Exception, XElement> errorhandler, Action<ViewDrawing> callback) {
			BeginSendCommandBoxed(NewCommand("DrawingGetFromExternalIDSite").AddArgumentSimple("siteID", siteID).AddArgumentSimple("externalID", externalID).AddArgumentSimple("approved", approved), errorhandler, callback);
		}

		public void BeginDrawingGetPlacementInfo(int drawingID, Action<Exception, XElement> errorhandler, Action<string> callback) {
			BeginSendCommandBoxed(NewCommand("DrawingGetPlacementInfo").AddArgumentSimple("drawingID", drawingID), errorhandler, callback);
		}

		public void BeginDrawingHierarchyGet(int siteID, int? buildingBaseID, bool published, bool contractSingleChildren, bool fillDrawings, Action<Exception, XElement> errorhandler, Action<List<DrawingHierarchyItem>> callback) {
			BeginSendCommandBoxed(NewCommand("DrawingHierarchyGet").AddArgumentSimple("siteID", siteID).AddArgument("buildingBaseID", buildingBaseID).AddArgumentSimple("published", published).AddArgumentSimple("contractSingleChildren", contractSingleChildren).AddArgumentSimple("fillDrawings", fillDrawings), errorhandler, callback);
		}

		/// <summary>
		/// Keeps the lowercase command string and the "Id" argument spelling of the blocking form.
		/// </summary>
		public void BegindrawingHierarchyGetForDrawingMappingDialog(int siteID, int? buildingBaseId, int? drawingId, bool isSiteMap, Action<Exception, XElement> errorhandler, Action<List<DrawingHierarchyItem>> callback) {
			BeginSendCommandBoxed(NewCommand("drawingHierarchyGetForDrawingMappingDialog").AddArgumentSimple("siteID", siteID).AddArgument("buildingBaseId", buildingBaseId).AddArgument("drawingId", drawingId).AddArgumentSimple("isSiteMap", isSiteMap), errorhandler, callback);
		}

		public void BegindrawingHierarchyGetForSiteMappingDialog(int siteID, Action<Exception, XElement> errorhandler, Action<List<DrawingHierarchyItem>> callback) {
			BeginSendCommandBoxed(NewCommand("drawingHierarchyGetForSiteMappingDialog").AddArgumentSimple("siteID", siteID), errorhandler, callback);
		}

		public void BeginDrawingLinkGetForDrawing2(int drawingID, bool approvedTargets, Action<Exception, XElement> errorhandler, Action<List<ViewDrawingLink>> callback) {
			BeginSendCommandBoxed(NewCommand("DrawingLinkGetForDrawing2").AddArgumentSimple("drawingID", drawingID).AddArgumentSimple("approvedTargets", approvedTargets), errorhandler, callback);
		}

		public void BeginDrawingSetPlacementInfo(int drawingID, string transformationXml, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("DrawingSetPlacementInfo").AddArgumentSimple("drawingID", drawingID).AddArgumentSimple("transformationXml", transformationXml), errorhandler, callback);
		}

		/// <summary>
		/// Sends all eight drawing values, as the blocking form does.
		/// </summary>
		public void BeginDrawingUpdate(int drawingID, string name, string number, string discipline, string subDiscipline, string levelExternalID, DrawingTypeEnum type, bool hidden, Action<Exception, XElement> errorhandler, Action<ViewDrawing> callback) {
			BeginSendCommandBoxed(NewCommand("DrawingUpdate").AddArgumentSimple("drawingID", drawingID).AddArgumentSimple("name", name).AddArgumentSimple("number", number).AddArgumentSimple("discipline", discipline).AddArgumentSimple("subDiscipline", subDiscipline).AddArgumentSimple("levelExternalID", levelExternalID).AddArgument("type", type).AddArgumentSimple("hidden", hidden), errorhandler, callback);
		}

		public void BeginElementFilterAdd(int baseBuildingID, string name, string descriptor, byte[] icon, Action<Exception, XElement> errorhandler, Action<ViewElementFilter> callback) {
			BeginSendCommandBoxed(NewCommand("ElementFilterAdd").AddArgumentSimple("baseBuildingID", baseBuildingID).AddArgumentSimple("name", name).AddArgumentSimple("descriptor", descriptor).AddArgument("icon", icon), errorhandler, callback);
		}

		/// <summary>
		/// The callback receives the byte array directly.
		/// </summary>
		public void BeginElementFilterApply(int buildingID, int filterID, Action<Exception, XElement> errorhandler, Action<byte[]> callback) {
			BeginSendCommandBoxed(NewCommand("ElementFilterApply").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("filterID", filterID), errorhandler, callback);
		}

		public void BeginElementFilterApplyDescriptor(int buildingID, string descriptor, Action<Exception, XElement> errorhandler, Action<byte[]> callback) {
			BeginSendCommandBoxed(NewCommand("ElementFilterApplyDescriptor").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("descriptor", descriptor), errorhandler, callback);
		}

		public void BeginElementFilterApplyDescriptorUnpacked(int buildingID, string descriptor, Action<Exception, XElement> errorhandler, Action<List<uint>> callback) {
			BeginSendCommandBoxed(NewCommand("ElementFilterApplyDescriptorUnpacked").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("descriptor", descriptor), errorhandler, callback);
		}

		public void BeginElementFilterGetForBaseBuilding(int baseBuildingID, Action<Exception, XElement> errorhandler, Action<List<ViewElementFilter>> callback) {
			BeginSendCommandBoxed(NewCommand("ElementFilterGetForBaseBuilding").AddArgumentSimple("baseBuildingID", baseBuildingID), errorhandler, callback);
		}

		public void BeginElementFilterGetSiteBase(int siteID, Action<Exception, XElement> errorhandler, Action<ViewElementFilter> callback) {
			BeginSendCommandBoxed(NewCommand("ElementFilterGetSiteBase").AddArgumentSimple("siteID", siteID), errorhandler, callback);
		}

		public void BeginElementFilterRemove(int filterID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("ElementFilterRemove").AddArgumentSimple("filterID", filterID), errorhandler, callback);
		}

		public void BeginElementFilterSetSiteBase(int siteID, string descriptor, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("ElementFilterSetSiteBase").AddArgumentSimple("siteID", siteID).AddArgumentSimple("descriptor", descriptor), errorhandler, callback);
		}

		public void BeginElementPropertiesGet(int buildingID, List<int> renderColors, bool includeProperties, Action<Exception, XElement> errorhandler, Action<List<ViewElement>> callback) {
			BeginSendCommandBoxed(NewCommand("ElementPropertiesGet").AddArgumentSimple("buildingID", buildingID).AddArgument("renderColors", renderColors).AddArgumentSimple("includeProperties", includeProperties), errorhandler, callback);
		}

		public void BeginElementPropertiesGetFromExternalID(int baseBuildingID, List<string> externalIDs, bool includeProperties, Action<Exception, XElement> errorhandler, Action<List<ViewElement>> callback) {
			BeginSendCommandBoxed(NewCommand("ElementPropertiesGetFromExternalID").AddArgumentSimple("baseBuildingID", baseBuildingID).AddArgument("externalIDs", externalIDs).AddArgumentSimple("includeProperties", includeProperties), errorhandler, callback);
		}

		public void BeginElementPropertiesGetFromExternalIDUI(int baseBuildingID, List<string> externalIDs, Action<Exception, XElement> errorhandler, Action<List<ViewElementUI>> callback) {
			BeginSendCommandBoxed(NewCommand("ElementPropertiesGetFromExternalIDUI").AddArgumentSimple("baseBuildingID", baseBuildingID).AddArgument("externalIDs", externalIDs), errorhandler, callback);
		}

		public void BeginElementPropertiesGetUI(int buildingID, List<int> renderColors, Action<Exception, XElement> errorhandler, Action<List<ViewElementUI>> callback) {
			BeginSendCommandBoxed(NewCommand("ElementPropertiesGetUI").AddArgumentSimple("buildingID", buildingID).AddArgument("renderColors", renderColors), errorhandler, callback);
		}

		public void BeginElementSearch(int buildingID, string descriptor, bool countOnly, List<string> properties, Action<Exception, XElement> errorhandler, Action<ResponseElements> callback) {
			BeginSendCommandBoxed(NewCommand("ElementSearch").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("descriptor", descriptor).AddArgumentSimple("countOnly", countOnly).AddArgument("properties", properties), errorhandler, callback);
		}

		public void BeginElementSearchableProperties(int buildingID, bool includeNative, bool includeValueSuggestions, Action<Exception, XElement> errorhandler, Action<List<SearchableProperty>> callback) {
			BeginSendCommandBoxed(NewCommand("ElementSearchableProperties").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("includeNative", includeNative).AddArgumentSimple("includeValueSuggestions", includeValueSuggestions), errorhandler, callback);
		}

		public void BeginFragmentDelete(int baseUploadID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("FragmentDelete").AddArgumentSimple("baseUploadID", baseUploadID), errorhandler, callback);
		}

		/// <summary>
		/// The six ray doubles are sent in the same order as in IntersectElement.
		/// </summary>
		public void BeginIntersectElement(int buildingID, int elementColor, double originX, double originY, double originZ, double dirX, double dirY, double dirZ, Action<Exception, XElement> errorhandler, Action<ResponseIntersectElement> callback) {
			BeginSendCommandBoxed(NewCommand("IntersectElement").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("elementColor", elementColor).AddArgumentSimple("originX", originX).AddArgumentSimple("originY", originY).AddArgumentSimple("originZ", originZ).AddArgumentSimple("dirX", dirX).AddArgumentSimple("dirY", dirY).AddArgumentSimple("dirZ", dirZ), errorhandler, callback);
		}

		public void BeginLevelAdd(int buildingID, string name, Action<Exception, XElement> errorhandler, Action<ViewLevel> callback) {
			BeginSendCommandBoxed(NewCommand("LevelAdd").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("name", name), errorhandler, callback);
		}

		public void BeginLevelDelete(int levelID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("LevelDelete").AddArgumentSimple("levelID", levelID), errorhandler, callback);
		}

		public void BeginLevelGet(int levelID, Action<Exception, XElement> errorhandler, Action<ViewLevel> callback) {
			BeginSendCommandBoxed(NewCommand("LevelGet").AddArgumentSimple("levelID", levelID), errorhandler, callback);
		}

		public void BeginLevelGetForBuilding(int buildingID, bool calculate, Action<Exception, XElement> errorhandler, Action<List<ViewLevel>> callback) {
			BeginSendCommandBoxed(NewCommand("LevelGetForBuilding").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("calculate", calculate), errorhandler, callback);
		}

		public void BeginLevelGetFromExternalID(int buildingID, string externalID, Action<Exception, XElement> errorhandler, Action<ViewLevel> callback) {
			BeginSendCommandBoxed(NewCommand("LevelGetFromExternalID").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("externalID", externalID), errorhandler, callback);
		}

		/// <summary>
		/// The nullable elevation and grossPolyID go through AddArgument, as in LevelUpdate.
		/// </summary>
		public void BeginLevelUpdate(int levelID, string name, double? elevation, bool has3D, bool hasGPS, int? grossPolyID, Action<Exception, XElement> errorhandler, Action<ViewLevel> callback) {
			BeginSendCommandBoxed(NewCommand("LevelUpdate").AddArgumentSimple("levelID", levelID).AddArgumentSimple("name", name).AddArgument("elevation", elevation).AddArgumentSimple("has3D", has3D).AddArgumentSimple("hasGPS", hasGPS).AddArgument("grossPolyID", grossPolyID), errorhandler, callback);
		}

		/// <summary>
		/// Paging values are passed on unchecked, as in LogGet.
		/// </summary>
		public void BeginLogGet(int page, int pageSize, int siteID, int? baseBuildingID, int? baseBuildingModelID, Action<Exception, XElement> errorhandler, Action<List<ViewLog>> callback) {
			BeginSendCommandBoxed(NewCommand("LogGet").AddArgumentSimple("page", page).AddArgumentSimple("pageSize", pageSize).AddArgumentSimple("siteID", siteID).AddArgument("baseBuildingID", baseBuildingID).AddArgument("baseBuildingModelID", baseBuildingModelID), errorhandler, callback);
		}

		public void BeginModelTransformGet(int buildingModelID, int buildingID, Action<Exception, XElement> errorhandler, Action<ViewModelTransform> callback) {
			BeginSendCommandBoxed(NewCommand("ModelTransformGet").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginModelTransformLink(int buildingModelID, int buildingID, Action<Exception, XElement> errorhandler, Action<ViewModelTransform> callback) {
			BeginSendCommandBoxed(NewCommand("ModelTransformLink").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginModelTransformUnLink(int buildingModelID, int buildingID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("ModelTransformUnLink").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginModelTransformUpdate(int buildingModelID, int buildingID, bool surroundings, string transformationXml, Action<Exception, XElement> errorhandler, Action<ViewModelTransform> callback) {
			BeginSendCommandBoxed(NewCommand("ModelTransformUpdate").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("surroundings", surroundings).AddArgumentSimple("transformationXml", transformationXml), errorhandler, callback);
		}

		public void BeginPolygonGet(int polygonID, int buildingID, Action<Exception, XElement> errorhandler, Action<ResponsePolygon> callback) {
			BeginSendCommandBoxed(NewCommand("PolygonGet").AddArgumentSimple("polygonID", polygonID).AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginPolygonGetForBuilding(int buildingID, Action<Exception, XElement> errorhandler, Action<ResponsePolygon> callback) {
			BeginSendCommandBoxed(NewCommand("PolygonGetForBuilding").AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginRoomGet(int buildingID, string externalID, Action<Exception, XElement> errorhandler, Action<ResponseRoom> callback) {
			BeginSendCommandBoxed(NewCommand("RoomGet").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("externalID", externalID), errorhandler, callback);
		}

		public void BeginRoomGetForBuilding(int buildingID, Action<Exception, XElement> errorhandler, Action<ResponseRoom> callback) {
			BeginSendCommandBoxed(NewCommand("RoomGetForBuilding").AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginRoomGetForBuildingModel(int buildingModelID, Action<Exception, XElement> errorhandler, Action<ResponseRoom> callback) {
			BeginSendCommandBoxed(NewCommand("RoomGetForBuildingModel").AddArgumentSimple("buildingModelID", buildingModelID), errorhandler, callback);
		}

		public void BeginRoomGetForLevel(int levelID, Action<Exception, XElement> errorhandler, Action<ResponseRoom> callback) {
			BeginSendCommandBoxed(NewCommand("RoomGetForLevel").AddArgumentSimple("levelID", levelID), errorhandler, callback);
		}

		public void BeginRoomPropertyNamesForBuilding(int buildingID, Action<Exception, XElement> errorhandler, Action<List<string>> callback) {
			BeginSendCommandBoxed(NewCommand("RoomPropertyNamesForBuilding").AddArgumentSimple("buildingID", buildingID), errorhandler, callback);
		}

		public void BeginSiteDelete(int siteID, bool deleted, Action<Exception, XElement> errorhandler, Action<ViewSite> callback) {
			BeginSendCommandBoxed(NewCommand("SiteDelete").AddArgumentSimple("siteID", siteID).AddArgumentSimple("deleted", deleted), errorhandler, callback);
		}

		public void BeginSiteGet(int siteID, Action<Exception, XElement> errorhandler, Action<ViewSite> callback) {
			BeginSendCommandBoxed(NewCommand("SiteGet").AddArgumentSimple("siteID", siteID), errorhandler, callback);
		}

		public void BeginSiteRightsAdd(int siteID, string description, Action<Exception, XElement> errorhandler, Action<ViewSiteRights> callback) {
			BeginSendCommandBoxed(NewCommand("SiteRightsAdd").AddArgumentSimple("siteID", siteID).AddArgumentSimple("description", description), errorhandler, callback);
		}

		public void BeginSiteRightsDelete(int targetRightsID, Action<Exception, XElement> errorhandler, Action callback) {
			BeginSendCommandBoxed(NewCommand("SiteRightsDelete").AddArgumentSimple("targetRightsID", targetRightsID), errorhandler, callback);
		}

		/// <summary>
		/// Carries only the credentials, like the blocking form.
		/// </summary>
		public void BeginSiteRightsForUser(Action<Exception, XElement> errorhandler, Action<string> callback) {
			BeginSendCommandBoxed(NewCommand("SiteRightsForUser"), errorhandler, callback);
		}

		public void BeginSiteRightsGet(Action<Exception, XElement> errorhandler, Action<ViewSiteRights> callback) {
			BeginSendCommandBoxed(NewCommand("SiteRightsGet"), errorhandler, callback);
		}

		public void BeginSiteRightsGetForSite(int siteID, Action<Exception, XElement> errorhandler, Action<List<ViewSiteRights>> callback) {
			BeginSendCommandBoxed(NewCommand("SiteRightsGetForSite").AddArgumentSimple("siteID", siteID), errorhandler, callback);
		}

		public void BeginSiteRightsUpdate(int targetRightsID, string projectName, string description, string application, string applicationTag, Action<Exception, XElement> errorhandler, Action<ViewSiteRights> callback) {
			BeginSendCommandBoxed(NewCommand("SiteRightsUpdate").AddArgumentSimple("targetRightsID", targetRightsID).AddArgumentSimple("projectName", projectName).AddArgumentSimple("description", description).AddArgumentSimple("application", application).AddArgumentSimple("applicationTag", applicationTag), errorhandler, callback);
		}

		/// <summary>
		/// The callback gets a bool, so a non-null value is always delivered on success.
		/// </summary>
		public void BeginSiteRightsValidate(bool writeAccess, string tag, Action<Exception, XElement> errorhandler, Action<bool> callback) {
			BeginSendCommandBoxed(NewCommand("SiteRightsValidate").AddArgumentSimple("writeAccess", writeAccess).AddArgumentSimple("tag", tag), errorhandler, callback);
		}

		/// <summary>
		/// Sends the same seven values as SiteUpdate.
		/// </summary>
		public void BeginSiteUpdate(int siteID, string name, bool isMetric, bool newTransformPerBuilding, bool autoPublishing, string elementIDProperty, string roomIDProperty, Action<Exception, XElement> errorhandler, Action<ViewSite> callback) {
			BeginSendCommandBoxed(NewCommand("SiteUpdate").AddArgumentSimple("siteID", siteID).AddArgumentSimple("name", name).AddArgumentSimple("isMetric", isMetric).AddArgumentSimple("newTransformPerBuilding", newTransformPerBuilding).AddArgumentSimple("autoPublishing", autoPublishing).AddArgumentSimple("elementIDProperty", elementIDProperty).AddArgumentSimple("roomIDProperty", roomIDProperty), errorhandler, callback);
		}

		/// <summary>
		/// The Task form awaits SendCommandXmlAsync and then runs the same GetValue read as the
		/// blocking form. The await has no ConfigureAwait, so the read after it resumes on the
		/// captured context when one exists.
		/// </summary>
		public async System.Threading.Tasks.Task<ViewBuilding> BuildingAddAsync(int siteID, string name, BuildingConstructionTypeEnum type) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingAdd").AddArgumentSimple("siteID", siteID).AddArgumentSimple("name", name).AddArgument("type", type));
			return (ViewBuilding) serializer.GetValue(typeof (ViewBuilding), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Completes once the awaited send does. Any exception from it faults the returned Task
		/// instead of being thrown at the call.
		/// </summary>
		public async System.Threading.Tasks.Task BuildingDeleteAsync(int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingDelete").AddArgumentSimple("buildingID", buildingID));
		}

		/// <summary>
		/// Same command and read as BuildingGet, awaited.
		/// </summary>
		public async System.Threading.Tasks.Task<ViewBuilding> BuildingGetAsync(int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingGet").AddArgumentSimple("buildingID", buildingID));
			return (ViewBuilding) serializer.GetValue(typeof (ViewBuilding), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ResponseBuilding3D> BuildingGet3DAsync(int buildingID, bool initiate) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingGet3D").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("initiate", initiate));
			return (ResponseBuilding3D) serializer.GetValue(typeof (ResponseBuilding3D), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewBuilding> BuildingGetByBaseIDAsync(int buildingBaseID, bool published) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingGetByBaseID").AddArgumentSimple("buildingBaseID", buildingBaseID).AddArgumentSimple("published", published));
			return (ViewBuilding) serializer.GetValue(typeof (ViewBuilding), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Returns the list through the Task, with the same exact-type cast as the blocking form.
		/// </summary>
		public async System.Threading.Tasks.Task<List<ViewBuilding>> BuildingGetForSiteAsync(int siteID, bool published, bool fillStatus) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingGetForSite").AddArgumentSimple("siteID", siteID).AddArgumentSimple("published", published).AddArgumentSimple("fillStatus", fillStatus));
			return (List<ViewBuilding>) serializer.GetValue(typeof (List<ViewBuilding>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelAddAsync(string name, FileTypeEnum type, int buildingID, string externalID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelAdd").AddArgumentSimple("name", name).AddArgument("type", type).AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("externalID", externalID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The command string keeps the "Seperate" spelling shared by all three forms.
		/// </summary>
		public async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelAddSeperateAsync(string name, FileTypeEnum type, int buildingTransformID, string externalID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelAddSeperate").AddArgumentSimple("name", name).AddArgument("type", type).AddArgumentSimple("buildingTransformID", buildingTransformID).AddArgumentSimple("externalID", externalID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelGetAsync(int buildingModelID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelGet").AddArgumentSimple("buildingModelID", buildingModelID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewBuildingModel>> BuildingModelGetForBuildingAsync(int buildingID, bool skipDrawings) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelGetForBuilding").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("skipDrawings", skipDrawings));
			return (List<ViewBuildingModel>) serializer.GetValue(typeof (List<ViewBuildingModel>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelGetFromDrawingAsync(int drawingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelGetFromDrawing").AddArgumentSimple("drawingID", drawingID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelGetLatestByBaseIDAsync(int buildingModelBaseID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelGetLatestByBaseID").AddArgumentSimple("buildingModelBaseID", buildingModelBaseID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewBuildingModelLight> BuildingModelLightGetAsync(int buildingModelID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelLightGet").AddArgumentSimple("buildingModelID", buildingModelID));
			return (ViewBuildingModelLight) serializer.GetValue(typeof (ViewBuildingModelLight), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewBuildingModelLight>> BuildingModelLightGetForSiteAsync(int siteID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelLightGetForSite").AddArgumentSimple("siteID", siteID));
			return (List<ViewBuildingModelLight>) serializer.GetValue(typeof (List<ViewBuildingModelLight>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelRestoreAsync(int baseBuildingModelID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelRestore").AddArgumentSimple("baseBuildingModelID", baseBuildingModelID));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Marked async, so the exception is stored in the returned Task. Calling the method
		/// succeeds, and the error appears only when the Task is awaited or inspected.
		/// </summary>
		public virtual async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelReUploadAsync(int buildingModelID, List<NamedFile> files) {
			throw new Exception("The function BuildingModelReUpload must be manually implemented");
		}

		public async System.Threading.Tasks.Task BuildingModelSetDeletedAsync(int baseBuildingModelID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelSetDeleted").AddArgumentSimple("baseBuildingModelID", baseBuildingModelID));
		}

		/// <summary>
		/// Awaits the same nine-argument command as BuildingModelUploadDWG.
		/// </summary>
		public async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelUploadDWGAsync(int buildingModelID, string geometrySelection, List<NamedFile> dwgs, float unitScale, bool colors, string roomXML, List<string> visiblelayers, AppAABS cullbox, bool is3D) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelUploadDWG").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgument("dwgs", dwgs).AddArgumentSimple("unitScale", unitScale).AddArgumentSimple("colors", colors).AddArgumentSimple("roomXML", roomXML).AddArgument("visiblelayers", visiblelayers).AddArgument("cullbox", cullbox).AddArgumentSimple("is3D", is3D));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// fileData and fileURL are both sent unchecked here too.
		/// </summary>
		public async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelUploadIFCAsync(int buildingModelID, string geometrySelection, string fileName, byte[] fileData, string fileURL, bool processRooms, string roomNameProperty, string roomNumberProperty) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelUploadIFC").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgumentSimple("fileName", fileName).AddArgument("fileData", fileData).AddArgumentSimple("fileURL", fileURL).AddArgumentSimple("processRooms", processRooms).AddArgumentSimple("roomNameProperty", roomNameProperty).AddArgumentSimple("roomNumberProperty", roomNumberProperty));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelUploadImageAsync(int buildingModelID, string geometrySelection, string fileName, byte[] fileData, string fileURL) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelUploadImage").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgumentSimple("fileName", fileName).AddArgument("fileData", fileData).AddArgumentSimple("fileURL", fileURL));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewBuildingModel> BuildingModelUploadPaperAsync(int buildingModelID, string geometrySelection, string fileName, byte[] fileData, string fileURL) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingModelUploadPaper").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("geometrySelection", geometrySelection).AddArgumentSimple("fileName", fileName).AddArgument("fileData", fileData).AddArgumentSimple("fileURL", fileURL));
			return (ViewBuildingModel) serializer.GetValue(typeof (ViewBuildingModel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task BuildingNoPublishAsync(int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingNoPublish").AddArgumentSimple("buildingID", buildingID));
		}

		public async System.Threading.Tasks.Task BuildingPublishAsync(int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingPublish").AddArgumentSimple("buildingID", buildingID));
		}

		public async System.Threading.Tasks.Task BuildingStartProcessingAsync(int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingStartProcessing").AddArgumentSimple("buildingID", buildingID));
		}

		public async System.Threading.Tasks.Task<ViewBuildingTransform> BuildingTransformGetAsync(int buildingTransformID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingTransformGet").AddArgumentSimple("buildingTransformID", buildingTransformID));
			return (ViewBuildingTransform) serializer.GetValue(typeof (ViewBuildingTransform), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewBuildingTransform>> BuildingTransformGetForSiteAsync(int siteID) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingTransformGetForSite").AddArgumentSimple("siteID", siteID));
			return (List<ViewBuildingTransform>) serializer.GetValue(typeof (List<ViewBuildingTransform>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task BuildingTransformUpdateAsync(int buildingTransformID, string name, string gisTransform) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingTransformUpdate").AddArgumentSimple("buildingTransformID", buildingTransformID).AddArgumentSimple("name", name).AddArgumentSimple("gisTransform", gisTransform));
		}

		public async System.Threading.Tasks.Task BuildingUpdateAsync(int buildingID, string name, string GISPolygon, string boundingVolume) {
			XElement response = await SendCommandXmlAsync(NewCommand("BuildingUpdate").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("name", name).AddArgumentSimple("GISPolygon", GISPolygon).AddArgumentSimple("boundingVolume", boundingVolume));
		}

		public async System.Threading.Tasks.Task DrawingApproveAsync(int drawingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingApprove").AddArgumentSimple("drawingID", drawingID));
		}

		/// <summary>
		/// The nullable buildingID goes through AddArgument, as in DrawingGet.
		/// </summary>
		public async System.Threading.Tasks.Task<ViewDrawing> DrawingGetAsync(int drawingID, int? buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingGet").AddArgumentSimple("drawingID", drawingID).AddArgument("buildingID", buildingID));
			return (ViewDrawing) serializer.GetValue(typeof (ViewDrawing), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ResponseDrawingDisciplines> DrawingGetDisciplinesForSiteAsync(int siteID) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingGetDisciplinesForSite").AddArgumentSimple("siteID", siteID));
			return (ResponseDrawingDisciplines) serializer.GetValue(typeof (ResponseDrawingDisciplines), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewDrawing>> DrawingGetForBuildingAsync(int buildingID, bool includeGeometry, bool approved) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingGetForBuilding").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("includeGeometry", includeGeometry).AddArgumentSimple("approved", approved));
			return (List<ViewDrawing>) serializer.GetValue(typeof (List<ViewDrawing>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewDrawing>> DrawingGetForBuildingModelAsync(int buildingModelID, bool approved) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingGetForBuildingModel").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("approved", approved));
			return (List<ViewDrawing>) serializer.GetValue(typeof (List<ViewDrawing>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewDrawing> DrawingGetFromExternalIDBaseBuildingAsync(int buildingBaseID, string externalID, bool published, bool approved) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingGetFromExternalIDBaseBuilding").AddArgumentSimple("buildingBaseID", buildingBaseID).AddArgumentSimple("externalID", externalID).AddArgumentSimple("published", published).AddArgumentSimple("approved", approved));
			return (ViewDrawing) serializer.GetValue(typeof (ViewDrawing), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewDrawing> DrawingGetFromExternalIDSiteAsync(int siteID, string externalID, bool approved) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingGetFromExternalIDSite").AddArgumentSimple("siteID", siteID).AddArgumentSimple("externalID", externalID).AddArgumentSimple("approved", approved));
			return (ViewDrawing) serializer.GetValue(typeof (ViewDrawing), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<string> DrawingGetPlacementInfoAsync(int drawingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingGetPlacementInfo").AddArgumentSimple("drawingID", drawingID));
			return (string) serializer.GetValue(typeof (string), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<DrawingHierarchyItem>> DrawingHierarchyGetAsync(int siteID, int? buildingBaseID, bool published, bool contractSingleChildren, bool fillDrawings) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingHierarchyGet").AddArgumentSimple("siteID", siteID).AddArgument("buildingBaseID", buildingBaseID).AddArgumentSimple("published", published).AddArgumentSimple("contractSingleChildren", contractSingleChildren).AddArgumentSimple("fillDrawings", fillDrawings));
			return (List<DrawingHierarchyItem>) serializer.GetValue(typeof (List<DrawingHierarchyItem>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The lowercase command string and "Id" argument names must match the other two forms.
		/// </summary>
		public async System.Threading.Tasks.Task<List<DrawingHierarchyItem>> drawingHierarchyGetForDrawingMappingDialogAsync(int siteID, int? buildingBaseId, int? drawingId, bool isSiteMap) {
			XElement response = await SendCommandXmlAsync(NewCommand("drawingHierarchyGetForDrawingMappingDialog").AddArgumentSimple("siteID", siteID).AddArgument("buildingBaseId", buildingBaseId).AddArgument("drawingId", drawingId).AddArgumentSimple("isSiteMap", isSiteMap));
			return (List<DrawingHierarchyItem>) serializer.GetValue(typeof (List<DrawingHierarchyItem>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<DrawingHierarchyItem>> drawingHierarchyGetForSiteMappingDialogAsync(int siteID) {
			XElement response = await SendCommandXmlAsync(NewCommand("drawingHierarchyGetForSiteMappingDialog").AddArgumentSimple("siteID", siteID));
			return (List<DrawingHierarchyItem>) serializer.GetValue(typeof (List<DrawingHierarchyItem>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewDrawingLink>> DrawingLinkGetForDrawing2Async(int drawingID, bool approvedTargets) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingLinkGetForDrawing2").AddArgumentSimple("drawingID", drawingID).AddArgumentSimple("approvedTargets", approvedTargets));
			return (List<ViewDrawingLink>) serializer.GetValue(typeof (List<ViewDrawingLink>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task DrawingSetPlacementInfoAsync(int drawingID, string transformationXml) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingSetPlacementInfo").AddArgumentSimple("drawingID", drawingID).AddArgumentSimple("transformationXml", transformationXml));
		}

		/// <summary>
		/// All eight values are sent on every call.
		/// </summary>
		public async System.Threading.Tasks.Task<ViewDrawing> DrawingUpdateAsync(int drawingID, string name, string number, string discipline, string subDiscipline, string levelExternalID, DrawingTypeEnum type, bool hidden) {
			XElement response = await SendCommandXmlAsync(NewCommand("DrawingUpdate").AddArgumentSimple("drawingID", drawingID).AddArgumentSimple("name", name).AddArgumentSimple("number", number).AddArgumentSimple("discipline", discipline).AddArgumentSimple("subDiscipline", subDiscipline).AddArgumentSimple("levelExternalID", levelExternalID).AddArgument("type", type).AddArgumentSimple("hidden", hidden));
			return (ViewDrawing) serializer.GetValue(typeof (ViewDrawing), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewElementFilter> ElementFilterAddAsync(int baseBuildingID, string name, string descriptor, byte[] icon) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementFilterAdd").AddArgumentSimple("baseBuildingID", baseBuildingID).AddArgumentSimple("name", name).AddArgumentSimple("descriptor", descriptor).AddArgument("icon", icon));
			return (ViewElementFilter) serializer.GetValue(typeof (ViewElementFilter), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<byte[]> ElementFilterApplyAsync(int buildingID, int filterID) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementFilterApply").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("filterID", filterID));
			return (byte[]) serializer.GetValue(typeof (byte[]), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<byte[]> ElementFilterApplyDescriptorAsync(int buildingID, string descriptor) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementFilterApplyDescriptor").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("descriptor", descriptor));
			return (byte[]) serializer.GetValue(typeof (byte[]), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<uint>> ElementFilterApplyDescriptorUnpackedAsync(int buildingID, string descriptor) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementFilterApplyDescriptorUnpacked").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("descriptor", descriptor));
			return (List<uint>) serializer.GetValue(typeof (List<uint>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewElementFilter>> ElementFilterGetForBaseBuildingAsync(int baseBuildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementFilterGetForBaseBuilding").AddArgumentSimple("baseBuildingID", baseBuildingID));
			return (List<ViewElementFilter>) serializer.GetValue(typeof (List<ViewElementFilter>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewElementFilter> ElementFilterGetSiteBaseAsync(int siteID) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementFilterGetSiteBase").AddArgumentSimple("siteID", siteID));
			return (ViewElementFilter) serializer.GetValue(typeof (ViewElementFilter), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task ElementFilterRemoveAsync(int filterID) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementFilterRemove").AddArgumentSimple("filterID", filterID));
		}

		public async System.Threading.Tasks.Task ElementFilterSetSiteBaseAsync(int siteID, string descriptor) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementFilterSetSiteBase").AddArgumentSimple("siteID", siteID).AddArgumentSimple("descriptor", descriptor));
		}

		public async System.Threading.Tasks.Task<List<ViewElement>> ElementPropertiesGetAsync(int buildingID, List<int> renderColors, bool includeProperties) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementPropertiesGet").AddArgumentSimple("buildingID", buildingID).AddArgument("renderColors", renderColors).AddArgumentSimple("includeProperties", includeProperties));
			return (List<ViewElement>) serializer.GetValue(typeof (List<ViewElement>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewElement>> ElementPropertiesGetFromExternalIDAsync(int baseBuildingID, List<string> externalIDs, bool includeProperties) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementPropertiesGetFromExternalID").AddArgumentSimple("baseBuildingID", baseBuildingID).AddArgument("externalIDs", externalIDs).AddArgumentSimple("includeProperties", includeProperties));
			return (List<ViewElement>) serializer.GetValue(typeof (List<ViewElement>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewElementUI>> ElementPropertiesGetFromExternalIDUIAsync(int baseBuildingID, List<string> externalIDs) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementPropertiesGetFromExternalIDUI").AddArgumentSimple("baseBuildingID", baseBuildingID).AddArgument("externalIDs", externalIDs));
			return (List<ViewElementUI>) serializer.GetValue(typeof (List<ViewElementUI>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewElementUI>> ElementPropertiesGetUIAsync(int buildingID, List<int> renderColors) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementPropertiesGetUI").AddArgumentSimple("buildingID", buildingID).AddArgument("renderColors", renderColors));
			return (List<ViewElementUI>) serializer.GetValue(typeof (List<ViewElementUI>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ResponseElements> ElementSearchAsync(int buildingID, string descriptor, bool countOnly, List<string> properties) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementSearch").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("descriptor", descriptor).AddArgumentSimple("countOnly", countOnly).AddArgument("properties", properties));
			return (ResponseElements) serializer.GetValue(typeof (ResponseElements), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<SearchableProperty>> ElementSearchablePropertiesAsync(int buildingID, bool includeNative, bool includeValueSuggestions) {
			XElement response = await SendCommandXmlAsync(NewCommand("ElementSearchableProperties").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("includeNative", includeNative).AddArgumentSimple("includeValueSuggestions", includeValueSuggestions));
			return (List<SearchableProperty>) serializer.GetValue(typeof (List<SearchableProperty>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task FragmentDeleteAsync(int baseUploadID) {
			XElement response = await SendCommandXmlAsync(NewCommand("FragmentDelete").AddArgumentSimple("baseUploadID", baseUploadID));
		}

		/// <summary>
		/// The ray goes out as six separate doubles in the same order as the other forms.
		/// </summary>
		public async System.Threading.Tasks.Task<ResponseIntersectElement> IntersectElementAsync(int buildingID, int elementColor, double originX, double originY, double originZ, double dirX, double dirY, double dirZ) {
			XElement response = await SendCommandXmlAsync(NewCommand("IntersectElement").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("elementColor", elementColor).AddArgumentSimple("originX", originX).AddArgumentSimple("originY", originY).AddArgumentSimple("originZ", originZ).AddArgumentSimple("dirX", dirX).AddArgumentSimple("dirY", dirY).AddArgumentSimple("dirZ", dirZ));
			return (ResponseIntersectElement) serializer.GetValue(typeof (ResponseIntersectElement), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewLevel> LevelAddAsync(int buildingID, string name) {
			XElement response = await SendCommandXmlAsync(NewCommand("LevelAdd").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("name", name));
			return (ViewLevel) serializer.GetValue(typeof (ViewLevel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task LevelDeleteAsync(int levelID) {
			XElement response = await SendCommandXmlAsync(NewCommand("LevelDelete").AddArgumentSimple("levelID", levelID));
		}

		public async System.Threading.Tasks.Task<ViewLevel> LevelGetAsync(int levelID) {
			XElement response = await SendCommandXmlAsync(NewCommand("LevelGet").AddArgumentSimple("levelID", levelID));
			return (ViewLevel) serializer.GetValue(typeof (ViewLevel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewLevel>> LevelGetForBuildingAsync(int buildingID, bool calculate) {
			XElement response = await SendCommandXmlAsync(NewCommand("LevelGetForBuilding").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("calculate", calculate));
			return (List<ViewLevel>) serializer.GetValue(typeof (List<ViewLevel>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewLevel> LevelGetFromExternalIDAsync(int buildingID, string externalID) {
			XElement response = await SendCommandXmlAsync(NewCommand("LevelGetFromExternalID").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("externalID", externalID));
			return (ViewLevel) serializer.GetValue(typeof (ViewLevel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// The two nullable values go through AddArgument and are sent even when null.
		/// </summary>
		public async System.Threading.Tasks.Task<ViewLevel> LevelUpdateAsync(int levelID, string name, double? elevation, bool has3D, bool hasGPS, int? grossPolyID) {
			XElement response = await SendCommandXmlAsync(NewCommand("LevelUpdate").AddArgumentSimple("levelID", levelID).AddArgumentSimple("name", name).AddArgument("elevation", elevation).AddArgumentSimple("has3D", has3D).AddArgumentSimple("hasGPS", hasGPS).AddArgument("grossPolyID", grossPolyID));
			return (ViewLevel) serializer.GetValue(typeof (ViewLevel), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Paging values are passed on unchecked.
		/// </summary>
		public async System.Threading.Tasks.Task<List<ViewLog>> LogGetAsync(int page, int pageSize, int siteID, int? baseBuildingID, int? baseBuildingModelID) {
			XElement response = await SendCommandXmlAsync(NewCommand("LogGet").AddArgumentSimple("page", page).AddArgumentSimple("pageSize", pageSize).AddArgumentSimple("siteID", siteID).AddArgument("baseBuildingID", baseBuildingID).AddArgument("baseBuildingModelID", baseBuildingModelID));
			return (List<ViewLog>) serializer.GetValue(typeof (List<ViewLog>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewModelTransform> ModelTransformGetAsync(int buildingModelID, int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("ModelTransformGet").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID));
			return (ViewModelTransform) serializer.GetValue(typeof (ViewModelTransform), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewModelTransform> ModelTransformLinkAsync(int buildingModelID, int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("ModelTransformLink").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID));
			return (ViewModelTransform) serializer.GetValue(typeof (ViewModelTransform), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task ModelTransformUnLinkAsync(int buildingModelID, int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("ModelTransformUnLink").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID));
		}

		public async System.Threading.Tasks.Task<ViewModelTransform> ModelTransformUpdateAsync(int buildingModelID, int buildingID, bool surroundings, string transformationXml) {
			XElement response = await SendCommandXmlAsync(NewCommand("ModelTransformUpdate").AddArgumentSimple("buildingModelID", buildingModelID).AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("surroundings", surroundings).AddArgumentSimple("transformationXml", transformationXml));
			return (ViewModelTransform) serializer.GetValue(typeof (ViewModelTransform), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ResponsePolygon> PolygonGetAsync(int polygonID, int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("PolygonGet").AddArgumentSimple("polygonID", polygonID).AddArgumentSimple("buildingID", buildingID));
			return (ResponsePolygon) serializer.GetValue(typeof (ResponsePolygon), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ResponsePolygon> PolygonGetForBuildingAsync(int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("PolygonGetForBuilding").AddArgumentSimple("buildingID", buildingID));
			return (ResponsePolygon) serializer.GetValue(typeof (ResponsePolygon), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ResponseRoom> RoomGetAsync(int buildingID, string externalID) {
			XElement response = await SendCommandXmlAsync(NewCommand("RoomGet").AddArgumentSimple("buildingID", buildingID).AddArgumentSimple("externalID", externalID));
			return (ResponseRoom) serializer.GetValue(typeof (ResponseRoom), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ResponseRoom> RoomGetForBuildingAsync(int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("RoomGetForBuilding").AddArgumentSimple("buildingID", buildingID));
			return (ResponseRoom) serializer.GetValue(typeof (ResponseRoom), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ResponseRoom> RoomGetForBuildingModelAsync(int buildingModelID) {
			XElement response = await SendCommandXmlAsync(NewCommand("RoomGetForBuildingModel").AddArgumentSimple("buildingModelID", buildingModelID));
			return (ResponseRoom) serializer.GetValue(typeof (ResponseRoom), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ResponseRoom> RoomGetForLevelAsync(int levelID) {
			XElement response = await SendCommandXmlAsync(NewCommand("RoomGetForLevel").AddArgumentSimple("levelID", levelID));
			return (ResponseRoom) serializer.GetValue(typeof (ResponseRoom), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<string>> RoomPropertyNamesForBuildingAsync(int buildingID) {
			XElement response = await SendCommandXmlAsync(NewCommand("RoomPropertyNamesForBuilding").AddArgumentSimple("buildingID", buildingID));
			return (List<string>) serializer.GetValue(typeof (List<string>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewSite> SiteDeleteAsync(int siteID, bool deleted) {
			XElement response = await SendCommandXmlAsync(NewCommand("SiteDelete").AddArgumentSimple("siteID", siteID).AddArgumentSimple("deleted", deleted));
			return (ViewSite) serializer.GetValue(typeof (ViewSite), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewSite> SiteGetAsync(int siteID) {
			XElement response = await SendCommandXmlAsync(NewCommand("SiteGet").AddArgumentSimple("siteID", siteID));
			return (ViewSite) serializer.GetValue(typeof (ViewSite), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewSiteRights> SiteRightsAddAsync(int siteID, string description) {
			XElement response = await SendCommandXmlAsync(NewCommand("SiteRightsAdd").AddArgumentSimple("siteID", siteID).AddArgumentSimple("description", description));
			return (ViewSiteRights) serializer.GetValue(typeof (ViewSiteRights), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task SiteRightsDeleteAsync(int targetRightsID) {
			XElement response = await SendCommandXmlAsync(NewCommand("SiteRightsDelete").AddArgumentSimple("targetRightsID", targetRightsID));
		}

		/// <summary>
		/// Carries only the credentials.
		/// </summary>
		public async System.Threading.Tasks.Task<string> SiteRightsForUserAsync() {
			XElement response = await SendCommandXmlAsync(NewCommand("SiteRightsForUser"));
			return (string) serializer.GetValue(typeof (string), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewSiteRights> SiteRightsGetAsync() {
			XElement response = await SendCommandXmlAsync(NewCommand("SiteRightsGet"));
			return (ViewSiteRights) serializer.GetValue(typeof (ViewSiteRights), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<List<ViewSiteRights>> SiteRightsGetForSiteAsync(int siteID) {
			XElement response = await SendCommandXmlAsync(NewCommand("SiteRightsGetForSite").AddArgumentSimple("siteID", siteID));
			return (List<ViewSiteRights>) serializer.GetValue(typeof (List<ViewSiteRights>), "Value", Serializer.GetDBNull(), response, "Response");
		}

		public async System.Threading.Tasks.Task<ViewSiteRights> SiteRightsUpdateAsync(int targetRightsID, string projectName, string description, string application, string applicationTag) {
			XElement response = await SendCommandXmlAsync(NewCommand("SiteRightsUpdate").AddArgumentSimple("targetRightsID", targetRightsID).AddArgumentSimple("projectName", projectName).AddArgumentSimple("description", description).AddArgumentSimple("application", application).AddArgumentSimple("applicationTag", applicationTag));
			return (ViewSiteRights) serializer.GetValue(typeof (ViewSiteRights), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Reads a bool after the await, so the completed Task never holds null.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> SiteRightsValidateAsync(bool writeAccess, string tag) {
			XElement response = await SendCommandXmlAsync(NewCommand("SiteRightsValidate").AddArgumentSimple("writeAccess", writeAccess).AddArgumentSimple("tag", tag));
			return (bool) serializer.GetValue(typeof (bool), "Value", Serializer.GetDBNull(), response, "Response");
		}

		/// <summary>
		/// Awaits the same seven-value command as SiteUpdate.
		/// </summary>
		public async System.Threading.Tasks.Task<ViewSite> SiteUpdateAsync(int siteID, string name, bool isMetric, bool newTransformPerBuilding, bool autoPublishing, string elementIDProperty, string roomIDProperty) {
			XElement response = await SendCommandXmlAsync(NewCommand("SiteUpdate").AddArgumentSimple("siteID", siteID).AddArgumentSimple("name", name).AddArgumentSimple("isMetric", isMetric).AddArgumentSimple("newTransformPerBuilding", newTransformPerBuilding).AddArgumentSimple("autoPublishing", autoPublishing).AddArgumentSimple("elementIDProperty", elementIDProperty).AddArgumentSimple("roomIDProperty", roomIDProperty));
			return (ViewSite) serializer.GetValue(typeof (ViewSite), "Value", Serializer.GetDBNull(), response, "Response");
		}
	}
	#pragma warning restore 1591
}
