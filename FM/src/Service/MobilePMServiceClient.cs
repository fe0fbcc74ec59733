/*
 * Exposes a remote command service as two parallel sets of calls: a callback method prefixed Begin
 * and a Task-returning method suffixed Async for each command. Both sets start from NewCommand,
 * which makes a CommandBuilder holding the shared _version and the requestInfo string stored at
 * construction; each method then chains its own named arguments onto that builder. Begin methods
 * hand the command, an error handler and a typed callback to the inherited BeginSendCommandBoxed.
 * Async methods await the inherited SendCommandXmlAsync and convert the reply through the
 * inherited serializer into the declared return type. The only state is the two protected fields,
 * which are read each time a command is built.
 */
using CalbedexID.ClientLib.RPC;
using Dalux = Calbedex;
using System;
using System.Collections.Generic;

namespace FM.Service
{
    /// <summary>
    /// BaseClient receives the service URL and supplies BeginSendCommandBoxed, SendCommandXmlAsync
    /// and the serializer field. This class adds no transport of its own, only command names,
    /// argument names, argument order and result types, kept identical between each Begin method
    /// and its Async twin.
    /// </summary>
    public class MobilePMServiceClient : BaseClient
    {
        /// <summary>
        /// Assigned once by the constructor and copied into every command as the "requestInfo"
        /// argument. It is protected and not readonly, so a subclass that reassigns it changes what
        /// later commands carry. Because strings are immutable, commands already built keep the
        /// value they were given.
        /// </summary>
        protected string _requestInfo;
        /// <summary>
        /// Protocol version passed to every CommandBuilder. NewCommand reads it on each call, so a
        /// subclass that changes it before building a command affects that command and all later
        /// ones; otherwise 1 is sent.
        /// </summary>
        protected int _version = 1;




        /// <summary>
        /// The base constructor gets serviceurl before the body runs, and then requestInfo is
        /// stored. Neither string is checked here, so null or empty values are passed on as they
        /// are: serviceurl to the base and requestInfo to every command.
        /// </summary>
        public MobilePMServiceClient(string requestInfo, string serviceurl) : base(serviceurl)
        {
            _requestInfo = requestInfo;
        }
        /// <summary>
        /// Every method below builds its command here, so every request carries the same version
        /// and requestInfo. The name string is passed through unchanged. A typo in a caller's
        /// literal therefore produces a command under a different name rather than an error at this
        /// point.
        /// </summary>
        protected CommandBuilder NewCommand(string name)
        {
            var result = new CommandBuilder(name, _version);
            // Added before any caller-specific argument, so requestInfo always comes first on the
            // builder. For example, BeginGetRooms(2, ...) yields requestInfo, then pageNumber=2.
            result.AddArgumentSimple("requestInfo", _requestInfo);
            return result;
        }




        /// <summary>
        /// Shows the pattern every Begin method follows: build the command, chain the arguments,
        /// then call BeginSendCommandBoxed with the result type as its type argument, here bool.
        /// The method returns nothing, and the result reaches the caller only through callback.
        /// errorhandler is passed along unchanged; when it is called, and with which Exception and
        /// XElement, is decided inside BeginSendCommandBoxed.
        /// </summary>
        public void BeginAddInformationForWorkOrder(WorkOrderMobile workOrderMobile, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("AddInformationForWorkOrder").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile), errorhandler, callback);
        }

        /// <summary>
        /// Same pattern as the work-order calls, but the payload is a TimeConsumptionMobile sent
        /// under the name "timeConsumptionMobile" through AddArgument, the generic overload used
        /// for object payloads.
        /// </summary>
        public void BeginAddTimeConsumptionForWorkOrder(TimeConsumptionMobile timeConsumptionMobile, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("AddTimeConsumptionForWorkOrder").AddArgument<TimeConsumptionMobile>("timeConsumptionMobile", timeConsumptionMobile), errorhandler, callback);
        }

        /// <summary>
        /// Sends the whole WorkOrderMobile under the same argument name used by the
        /// add-information, reject, start, message and update calls. Only the command name tells
        /// the server which operation is meant.
        /// </summary>
        public void BeginAssignToEmployeeForWorkOrder(WorkOrderMobile workOrderMobile, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("AssignToEmployeeForWorkOrder").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile), errorhandler, callback);
        }

        /// <summary>
        /// Two arguments are chained in order: fileName as a simple argument, then the byte array
        /// through AddArgument&lt;byte[]&gt;. Nothing here checks the array's size, so a null or
        /// empty array is handed to the builder unchanged.
        /// </summary>
        public void BeginBackupFile(string fileName, byte[] fileBytes, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("BackupFile").AddArgumentSimple("fileName", fileName).AddArgument<byte[]>("fileBytes", fileBytes), errorhandler, callback);
        }

        /// <summary>
        /// Both ints go through AddArgumentSimple&lt;int&gt;. The argument name keeps the
        /// underscore and capitals of the parameter, "BIM_BuildingBaseID", so a changed casing in
        /// the string would send a differently named argument.
        /// </summary>
        public void BeginCheckAssetLink(int BIM_BuildingBaseID, int elementID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<AssetReport> callback)
        {
            BeginSendCommandBoxed<AssetReport>(NewCommand("CheckAssetLink").AddArgumentSimple<int>("BIM_BuildingBaseID", BIM_BuildingBaseID).AddArgumentSimple<int>("elementID", elementID), errorhandler, callback);
        }

        /// <summary>
        /// The result type is int, so callback receives a plain number rather than a report object.
        /// The arguments are named "selectedBuilding" and "bimInstanceID", unlike the
        /// "BIM_BuildingBaseID"/"elementID" pair of the neighbouring checks.
        /// </summary>
        public void BeginCheckAssetLinkMasterID(int selectedBuilding, int bimInstanceID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<int> callback)
        {
            BeginSendCommandBoxed<int>(NewCommand("CheckAssetLinkMasterID").AddArgumentSimple<int>("selectedBuilding", selectedBuilding).AddArgumentSimple<int>("bimInstanceID", bimInstanceID), errorhandler, callback);
        }

        /// <summary>
        /// Takes the same two arguments with the same names as BeginCheckAssetLink, but under a
        /// different command name and with BIMCheckResult as the callback type.
        /// </summary>
        public void BeginCheckBIMElementID(int BIM_BuildingBaseID, int elementID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<BIMCheckResult> callback)
        {
            BeginSendCommandBoxed<BIMCheckResult>(NewCommand("CheckBIMElementID").AddArgumentSimple<int>("BIM_BuildingBaseID", BIM_BuildingBaseID).AddArgumentSimple<int>("elementID", elementID), errorhandler, callback);
        }

        /// <summary>
        /// Takes no argument of its own, so the command holds only what NewCommand adds: the
        /// version and requestInfo.
        /// </summary>
        public void BeginCheckUserRights(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<UserMobile> callback)
        {
            BeginSendCommandBoxed<UserMobile>(NewCommand("CheckUserRights"), errorhandler, callback);
        }

        /// <summary>
        /// The version string goes as a simple argument, and the reply is delivered typed as
        /// VersionStatusEnum, so callback receives an enum value rather than text.
        /// </summary>
        public void BeginCheckVersion(string version, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<VersionStatusEnum> callback)
        {
            BeginSendCommandBoxed<VersionStatusEnum>(NewCommand("CheckVersion").AddArgumentSimple("version", version), errorhandler, callback);
        }

        /// <summary>
        /// The parameter is a TicketMobile yet is sent under the name "helpDesk". Renaming the C#
        /// parameter would not change the request; only the string literal decides the argument
        /// name.
        /// </summary>
        public void BeginDeleteTicket(TicketMobile helpDesk, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("DeleteTicket").AddArgument<TicketMobile>("helpDesk", helpDesk), errorhandler, callback);
        }

        /// <summary>
        /// Argument-free like the other parameterless getters. The result type AssetCacheData is
        /// what BeginSendCommandBoxed is told to produce for callback.
        /// </summary>
        public void BeginGetAssetCacheData(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<AssetCacheData> callback)
        {
            BeginSendCommandBoxed<AssetCacheData>(NewCommand("GetAssetCacheData"), errorhandler, callback);
        }

        /// <summary>
        /// The AssetFilter object is sent whole through AddArgument. It shares its name "filter"
        /// and its type with BeginGetAssetFolders, and differs from it only in command name and
        /// result type.
        /// </summary>
        public void BeginGetAssetFolderList(AssetFilter filter, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<AssetListItem>> callback)
        {
            BeginSendCommandBoxed<List<AssetListItem>>(NewCommand("GetAssetFolderList").AddArgument<AssetFilter>("filter", filter), errorhandler, callback);
        }

        /// <summary>
        /// Same input as BeginGetAssetFolderList, but the callback type is List&lt;AssetFolder&gt;
        /// instead of List&lt;AssetListItem&gt;.
        /// </summary>
        public void BeginGetAssetFolders(AssetFilter filter, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<AssetFolder>> callback)
        {
            BeginSendCommandBoxed<List<AssetFolder>>(NewCommand("GetAssetFolders").AddArgument<AssetFilter>("filter", filter), errorhandler, callback);
        }

        /// <summary>
        /// masterID is sent as an int. No range check is made here, so zero or negative ids are
        /// forwarded as they are.
        /// </summary>
        public void BeginGetAssetReport(int masterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<AssetReport> callback)
        {
            BeginSendCommandBoxed<AssetReport>(NewCommand("GetAssetReport").AddArgumentSimple<int>("masterID", masterID), errorhandler, callback);
        }

        /// <summary>
        /// Sends one int named "buildingMasterID"; the same argument name is reused by the drawing
        /// and selectable-list calls below.
        /// </summary>
        public void BeginGetBuildingPageInfo(int buildingMasterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<BuildingPageInfo> callback)
        {
            BeginSendCommandBoxed<BuildingPageInfo>(NewCommand("GetBuildingPageInfo").AddArgumentSimple<int>("buildingMasterID", buildingMasterID), errorhandler, callback);
        }

        /// <summary>
        /// One int argument, "buildingPartMasterID"; callback receives a PlacementResponse.
        /// </summary>
        public void BeginGetBuildingPartPlacement(int buildingPartMasterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<PlacementResponse> callback)
        {
            BeginSendCommandBoxed<PlacementResponse>(NewCommand("GetBuildingPartPlacement").AddArgumentSimple<int>("buildingPartMasterID", buildingPartMasterID), errorhandler, callback);
        }

        /// <summary>
        /// Arguments go in order buildingMasterID then roomMasterID. For (10, 0) the command
        /// carries requestInfo, buildingMasterID=10, roomMasterID=0, with no special handling of
        /// zero here.
        /// </summary>
        public void BeginGetBuildingParts(int buildingMasterID, int roomMasterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<AssetItem>> callback)
        {
            BeginSendCommandBoxed<List<AssetItem>>(NewCommand("GetBuildingParts").AddArgumentSimple<int>("buildingMasterID", buildingMasterID).AddArgumentSimple<int>("roomMasterID", roomMasterID), errorhandler, callback);
        }

        /// <summary>
        /// Shares its result type, BuildingReport, with BeginGetBuildingUnrestricted; the two
        /// differ only in command name.
        /// </summary>
        public void BeginGetBuildingReport(int masterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<BuildingReport> callback)
        {
            BeginSendCommandBoxed<BuildingReport>(NewCommand("GetBuildingReport").AddArgumentSimple<int>("masterID", masterID), errorhandler, callback);
        }

        /// <summary>
        /// Parameterless; callback receives a ResponseBuildings wrapper rather than a bare list.
        /// </summary>
        public void BeginGetBuildings(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<ResponseBuildings> callback)
        {
            BeginSendCommandBoxed<ResponseBuildings>(NewCommand("GetBuildings"), errorhandler, callback);
        }

        /// <summary>
        /// Sends regionId and expects List&lt;BuildingInfo&gt;, the same type that
        /// BeginUpdateBuilding sends back one element at a time.
        /// </summary>
        public void BeginGetBuildingsForHelpDesk(int regionId, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<BuildingInfo>> callback)
        {
            BeginSendCommandBoxed<List<BuildingInfo>>(NewCommand("GetBuildingsForHelpDesk").AddArgumentSimple<int>("regionId", regionId), errorhandler, callback);
        }

        /// <summary>
        /// Same single "masterID" argument and BuildingReport result as BeginGetBuildingReport,
        /// under its own command name.
        /// </summary>
        public void BeginGetBuildingUnrestricted(int masterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<BuildingReport> callback)
        {
            BeginSendCommandBoxed<BuildingReport>(NewCommand("GetBuildingUnrestricted").AddArgumentSimple<int>("masterID", masterID), errorhandler, callback);
        }

        /// <summary>
        /// No arguments; callback is typed MobileCyvaNixInstanceSettings.
        /// </summary>
        public void BeginGetConfigSettings(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<MobileCyvaNixInstanceSettings> callback)
        {
            BeginSendCommandBoxed<MobileCyvaNixInstanceSettings>(NewCommand("GetConfigSettings"), errorhandler, callback);
        }

        public void BeginGetContactPersons(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<MobileContactPersons> callback)
        {
            BeginSendCommandBoxed<MobileContactPersons>(NewCommand("GetContactPersons"), errorhandler, callback);
        }

        /// <summary>
        /// The trailing digit is part of the command name string, so the service is addressed as
        /// "GetCustomerData3" exactly.
        /// </summary>
        public void BeginGetCustomerData3(int regionMasterId, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<CustomerData> callback)
        {
            BeginSendCommandBoxed<CustomerData>(NewCommand("GetCustomerData3").AddArgumentSimple<int>("regionMasterId", regionMasterId), errorhandler, callback);
        }

        /// <summary>
        /// Sends a whole PreventivePlanMobile object to get back a single string, so callback
        /// receives text rather than an object.
        /// </summary>
        public void BeginGetDescriptionText(PreventivePlanMobile mobilePlan, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<string> callback)
        {
            BeginSendCommandBoxed<string>(NewCommand("GetDescriptionText").AddArgument<PreventivePlanMobile>("mobilePlan", mobilePlan), errorhandler, callback);
        }

        /// <summary>
        /// Returns a list of DrawingHierarchyItem for one building id.
        /// </summary>
        public void BeginGetDrawingHierarchyForBuilding(int buildingMasterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<DrawingHierarchyItem>> callback)
        {
            BeginSendCommandBoxed<List<DrawingHierarchyItem>>(NewCommand("GetDrawingHierarchyForBuilding").AddArgumentSimple<int>("buildingMasterID", buildingMasterID), errorhandler, callback);
        }

        /// <summary>
        /// Singular form: one drawing id in, one DrawingInfo out. The plural BeginGetDrawingInfos
        /// takes a building id instead.
        /// </summary>
        public void BeginGetDrawingInfo(int drawingMasterId, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<DrawingInfo> callback)
        {
            BeginSendCommandBoxed<DrawingInfo>(NewCommand("GetDrawingInfo").AddArgumentSimple<int>("drawingMasterId", drawingMasterId), errorhandler, callback);
        }

        public void BeginGetDrawingInfos(int buildingMasterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<DrawingInfo>> callback)
        {
            BeginSendCommandBoxed<List<DrawingInfo>>(NewCommand("GetDrawingInfos").AddArgumentSimple<int>("buildingMasterID", buildingMasterID), errorhandler, callback);
        }

        /// <summary>
        /// Shares its result type List&lt;MobileEstate&gt; with BeginGetEstatesForRooms; only the
        /// command string differs.
        /// </summary>
        public void BeginGetEstates(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<MobileEstate>> callback)
        {
            BeginSendCommandBoxed<List<MobileEstate>>(NewCommand("GetEstates"), errorhandler, callback);
        }

        public void BeginGetEstatesForRooms(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<MobileEstate>> callback)
        {
            BeginSendCommandBoxed<List<MobileEstate>>(NewCommand("GetEstatesForRooms"), errorhandler, callback);
        }

        /// <summary>
        /// No argument; the floors returned come from whatever scope the service derives from
        /// requestInfo, since nothing else is sent.
        /// </summary>
        public void BeginGetFloors(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<FloorInfo>> callback)
        {
            BeginSendCommandBoxed<List<FloorInfo>>(NewCommand("GetFloors"), errorhandler, callback);
        }

        /// <summary>
        /// Returns List&lt;LayerFieldMobile&gt;, unlike BeginGetLayerConfiguration, which returns a
        /// ResponseLayerConfiguration wrapper.
        /// </summary>
        public void BeginGetHelpDeskLayerConfiguration(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<LayerFieldMobile>> callback)
        {
            BeginSendCommandBoxed<List<LayerFieldMobile>>(NewCommand("GetHelpDeskLayerConfiguration"), errorhandler, callback);
        }

        /// <summary>
        /// Callback receives a string.
        /// </summary>
        public void BeginGetLanguage(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<string> callback)
        {
            BeginSendCommandBoxed<string>(NewCommand("GetLanguage"), errorhandler, callback);
        }

        public void BeginGetLayerConfiguration(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<ResponseLayerConfiguration> callback)
        {
            BeginSendCommandBoxed<ResponseLayerConfiguration>(NewCommand("GetLayerConfiguration"), errorhandler, callback);
        }

        /// <summary>
        /// objectMasterId goes as a simple int, while the CyvaNixObjectTypeEnum goes through
        /// AddArgument under the name "type".
        /// </summary>
        public void BeginGetLayerDataForObject(int objectMasterId, CyvaNixObjectTypeEnum type, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<LayerDataPair>> callback)
        {
            BeginSendCommandBoxed<List<LayerDataPair>>(NewCommand("GetLayerDataForObject").AddArgumentSimple<int>("objectMasterId", objectMasterId).AddArgument<CyvaNixObjectTypeEnum>("type", type), errorhandler, callback);
        }

        /// <summary>
        /// Same arguments and argument names as BeginGetLayerDataForObject. Note the lowercase f in
        /// the command string "GetLayerfieldDataForObject", which is sent exactly as written.
        /// </summary>
        public void BeginGetLayerfieldDataForObject(int objectMasterId, CyvaNixObjectTypeEnum type, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<LayerFieldInstanceMobile>> callback)
        {
            BeginSendCommandBoxed<List<LayerFieldInstanceMobile>>(NewCommand("GetLayerfieldDataForObject").AddArgumentSimple<int>("objectMasterId", objectMasterId).AddArgument<CyvaNixObjectTypeEnum>("type", type), errorhandler, callback);
        }

        public void BeginGetLots(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<LotMobile>> callback)
        {
            BeginSendCommandBoxed<List<LotMobile>>(NewCommand("GetLots"), errorhandler, callback);
        }

        /// <summary>
        /// Unlike the other object-type calls, the object type here is a plain int named
        /// "cyvaNixObjectType" sent through AddArgumentSimple&lt;int&gt;, not the enum through
        /// AddArgument.
        /// </summary>
        public void BeginGetObjectHistoryAndData(int objectMasterID, int cyvaNixObjectType, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<ObjectHistoryAndData> callback)
        {
            BeginSendCommandBoxed<ObjectHistoryAndData>(NewCommand("GetObjectHistoryAndData").AddArgumentSimple<int>("objectMasterID", objectMasterID).AddArgumentSimple<int>("cyvaNixObjectType", cyvaNixObjectType), errorhandler, callback);
        }

        /// <summary>
        /// Parameter order is objectType then masterId, the reverse of BeginGetQrScanResult. Both
        /// are ints, so swapping the values at a call site compiles but sends them under the wrong
        /// names.
        /// </summary>
        public void BeginGetObjectInfo(int objectType, int masterId, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<ObjectInfo> callback)
        {
            BeginSendCommandBoxed<ObjectInfo>(NewCommand("GetObjectInfo").AddArgumentSimple<int>("objectType", objectType).AddArgumentSimple<int>("masterId", masterId), errorhandler, callback);
        }

        /// <summary>
        /// One int, "folderID"; callback receives a ResponseOfflinePMFolder.
        /// </summary>
        public void BeginGetOfflinePMFolder(int folderID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<ResponseOfflinePMFolder> callback)
        {
            BeginSendCommandBoxed<ResponseOfflinePMFolder>(NewCommand("GetOfflinePMFolder").AddArgumentSimple<int>("folderID", folderID), errorhandler, callback);
        }

        public void BeginGetOrganisationStructure(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<ResponseOrganisationStructure> callback)
        {
            BeginSendCommandBoxed<ResponseOrganisationStructure>(NewCommand("GetOrganisationStructure"), errorhandler, callback);
        }

        /// <summary>
        /// The enum is added first and masterID second, matching the parameter order, which puts
        /// the enum first, unlike most other calls here.
        /// </summary>
        public void BeginGetPMReport(CyvaNixObjectTypeEnum objectType, int masterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<ResponsePMReport> callback)
        {
            BeginSendCommandBoxed<ResponsePMReport>(NewCommand("GetPMReport").AddArgument<CyvaNixObjectTypeEnum>("objectType", objectType).AddArgumentSimple<int>("masterID", masterID), errorhandler, callback);
        }

        /// <summary>
        /// Sends a ProductFilter under "filter", the same argument name the asset list calls use
        /// for AssetFilter.
        /// </summary>
        public void BeginGetProductList(ProductFilter filter, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<ProductListItem>> callback)
        {
            BeginSendCommandBoxed<List<ProductListItem>>(NewCommand("GetProductList").AddArgument<ProductFilter>("filter", filter), errorhandler, callback);
        }

        /// <summary>
        /// masterId is added first as a simple int, then the enum under "objectType"; callback
        /// receives a QrScanResult.
        /// </summary>
        public void BeginGetQrScanResult(int masterId, CyvaNixObjectTypeEnum objectType, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<QrScanResult> callback)
        {
            BeginSendCommandBoxed<QrScanResult>(NewCommand("GetQrScanResult").AddArgumentSimple<int>("masterId", masterId).AddArgument<CyvaNixObjectTypeEnum>("objectType", objectType), errorhandler, callback);
        }

        /// <summary>
        /// A string id goes in and an int comes back through callback.
        /// </summary>
        public void BeginGetRegionIdFromHelpDeskId(string helpDeskId, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<int> callback)
        {
            BeginSendCommandBoxed<int>(NewCommand("GetRegionIdFromHelpDeskId").AddArgumentSimple("helpDeskId", helpDeskId), errorhandler, callback);
        }

        public void BeginGetRelatedObjectsForAsset(int masterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<AssetRelatedObjectsFolder> callback)
        {
            BeginSendCommandBoxed<AssetRelatedObjectsFolder>(NewCommand("GetRelatedObjectsForAsset").AddArgumentSimple<int>("masterID", masterID), errorhandler, callback);
        }

        /// <summary>
        /// Shares the RoomMobile result type with BeginGetRoomUnrestricted and with the payload of
        /// BeginUpdateRoom.
        /// </summary>
        public void BeginGetRoomMobile(int roomMasterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<RoomMobile> callback)
        {
            BeginSendCommandBoxed<RoomMobile>(NewCommand("GetRoomMobile").AddArgumentSimple<int>("roomMasterID", roomMasterID), errorhandler, callback);
        }

        /// <summary>
        /// One drawing id in; callback is typed GetRoomPolygonMeshResult.
        /// </summary>
        public void BeginGetRoomPolygonMesh(int drawingMasterId, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<GetRoomPolygonMeshResult> callback)
        {
            BeginSendCommandBoxed<GetRoomPolygonMeshResult>(NewCommand("GetRoomPolygonMesh").AddArgumentSimple<int>("drawingMasterId", drawingMasterId), errorhandler, callback);
        }

        public void BeginGetRoomReport(int masterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<RoomReport> callback)
        {
            BeginSendCommandBoxed<RoomReport>(NewCommand("GetRoomReport").AddArgumentSimple<int>("masterID", masterID), errorhandler, callback);
        }

        /// <summary>
        /// Four ints are chained in a fixed order. For (3, 17, 42, 0) the command carries
        /// requestInfo, estateMasterId=3, buildingMasterId=17, floorMasterId=42, pageNumber=0. No
        /// paging bounds are enforced here.
        /// </summary>
        public void BeginGetRoomResponseForPlacement(int estateMasterId, int buildingMasterId, int floorMasterId, int pageNumber, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<RoomsResponse> callback)
        {
            BeginSendCommandBoxed<RoomsResponse>(NewCommand("GetRoomResponseForPlacement").AddArgumentSimple<int>("estateMasterId", estateMasterId).AddArgumentSimple<int>("buildingMasterId", buildingMasterId).AddArgumentSimple<int>("floorMasterId", floorMasterId).AddArgumentSimple<int>("pageNumber", pageNumber), errorhandler, callback);
        }

        /// <summary>
        /// Identical arguments to BeginGetRoomResponseForPlacement; only the command name, with its
        /// HelpDesk suffix, differs.
        /// </summary>
        public void BeginGetRoomResponseForPlacementHelpDesk(int estateMasterId, int buildingMasterId, int floorMasterId, int pageNumber, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<RoomsResponse> callback)
        {
            BeginSendCommandBoxed<RoomsResponse>(NewCommand("GetRoomResponseForPlacementHelpDesk").AddArgumentSimple<int>("estateMasterId", estateMasterId).AddArgumentSimple<int>("buildingMasterId", buildingMasterId).AddArgumentSimple<int>("floorMasterId", floorMasterId).AddArgumentSimple<int>("pageNumber", pageNumber), errorhandler, callback);
        }

        /// <summary>
        /// Sends only a page number; its range and base are not checked or adjusted here.
        /// </summary>
        public void BeginGetRooms(int pageNumber, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<GetRoomsResponse> callback)
        {
            BeginSendCommandBoxed<GetRoomsResponse>(NewCommand("GetRooms").AddArgumentSimple<int>("pageNumber", pageNumber), errorhandler, callback);
        }

        public void BeginGetRoomUnrestricted(int masterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<RoomMobile> callback)
        {
            BeginSendCommandBoxed<RoomMobile>(NewCommand("GetRoomUnrestricted").AddArgumentSimple<int>("masterID", masterID), errorhandler, callback);
        }

        /// <summary>
        /// Takes the same two ids as BeginGetBuildingParts but expects a SelectableEntryResponse
        /// instead of a list of AssetItem.
        /// </summary>
        public void BeginGetSelectableBuildingPartList(int buildingMasterID, int roomMasterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<SelectableEntryResponse> callback)
        {
            BeginSendCommandBoxed<SelectableEntryResponse>(NewCommand("GetSelectableBuildingPartList").AddArgumentSimple<int>("buildingMasterID", buildingMasterID).AddArgumentSimple<int>("roomMasterID", roomMasterID), errorhandler, callback);
        }

        /// <summary>
        /// The room list is keyed only by building id; callback receives a SelectableEntryResponse.
        /// </summary>
        public void BeginGetSelectableRoomList(int buildingMasterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<SelectableEntryResponse> callback)
        {
            BeginSendCommandBoxed<SelectableEntryResponse>(NewCommand("GetSelectableRoomList").AddArgumentSimple<int>("buildingMasterID", buildingMasterID), errorhandler, callback);
        }

        /// <summary>
        /// One of three sign-position getters that share the List&lt;SignPosition&gt; result type;
        /// this one sends no extra argument.
        /// </summary>
        public void BeginGetSignPositions(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<SignPosition>> callback)
        {
            BeginSendCommandBoxed<List<SignPosition>>(NewCommand("GetSignPositions"), errorhandler, callback);
        }

        /// <summary>
        /// Adds "floorMasterID" as the only extra argument.
        /// </summary>
        public void BeginGetSignPositionsForFloor(int floorMasterID, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<SignPosition>> callback)
        {
            BeginSendCommandBoxed<List<SignPosition>>(NewCommand("GetSignPositionsForFloor").AddArgumentSimple<int>("floorMasterID", floorMasterID), errorhandler, callback);
        }

        /// <summary>
        /// Parameterless like BeginGetSignPositions, but under a separate command name.
        /// </summary>
        public void BeginGetSignPositionsForGPS(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<SignPosition>> callback)
        {
            BeginSendCommandBoxed<List<SignPosition>>(NewCommand("GetSignPositionsForGPS"), errorhandler, callback);
        }

        /// <summary>
        /// Callback receives an int.
        /// </summary>
        public void BeginGetSiteID(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<int> callback)
        {
            BeginSendCommandBoxed<int>(NewCommand("GetSiteID"), errorhandler, callback);
        }

        public void BeginGetTimeAccountMobiles(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<TimeAccountMobile>> callback)
        {
            BeginSendCommandBoxed<List<TimeAccountMobile>>(NewCommand("GetTimeAccountMobiles"), errorhandler, callback);
        }

        public void BeginGetTopics(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<TopicMobile>> callback)
        {
            BeginSendCommandBoxed<List<TopicMobile>>(NewCommand("GetTopics"), errorhandler, callback);
        }

        /// <summary>
        /// Singular form: the int folderId selects one folder, and callback receives its items as a
        /// list of WorkOrderCompactItem.
        /// </summary>
        public void BeginGetWorkOrderFolder(int folderId, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<List<WorkOrderCompactItem>> callback)
        {
            BeginSendCommandBoxed<List<WorkOrderCompactItem>>(NewCommand("GetWorkOrderFolder").AddArgumentSimple<int>("folderId", folderId), errorhandler, callback);
        }

        /// <summary>
        /// Plural form without arguments; callback receives a WorkOrderFolders object.
        /// </summary>
        public void BeginGetWorkOrderFolders(Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<WorkOrderFolders> callback)
        {
            BeginSendCommandBoxed<WorkOrderFolders>(NewCommand("GetWorkOrderFolders"), errorhandler, callback);
        }

        /// <summary>
        /// The error text is sent as one simple string argument; callback gets a bool.
        /// </summary>
        public void BeginLogClientError(string error, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("LogClientError").AddArgumentSimple("error", error), errorhandler, callback);
        }

        /// <summary>
        /// email and password are added as two simple arguments after requestInfo, in that order.
        /// The reply is a UserMobile, the same type returned by BeginCheckUserRights and
        /// BeginLoginWithIdAuth.
        /// </summary>
        public void BeginLogin(string email, string password, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<UserMobile> callback)
        {
            BeginSendCommandBoxed<UserMobile>(NewCommand("Login").AddArgumentSimple("email", email).AddArgumentSimple("password", password), errorhandler, callback);
        }

        /// <summary>
        /// Sends a single "idAuth" string instead of email and password; callback receives a
        /// UserMobile.
        /// </summary>
        public void BeginLoginWithIdAuth(string idAuth, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<UserMobile> callback)
        {
            BeginSendCommandBoxed<UserMobile>(NewCommand("LoginWithIdAuth").AddArgumentSimple("idAuth", idAuth), errorhandler, callback);
        }

        /// <summary>
        /// Sends masterId and then the enum objectType; callback receives a bool.
        /// </summary>
        public void BeginPrepareReport(int masterId, CyvaNixObjectTypeEnum objectType, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("PrepareReport").AddArgumentSimple<int>("masterId", masterId).AddArgument<CyvaNixObjectTypeEnum>("objectType", objectType), errorhandler, callback);
        }

        /// <summary>
        /// Three arguments in order: an int, the enum, then a bool sent through
        /// AddArgumentSimple&lt;bool&gt;. Callback receives a string.
        /// </summary>
        public void BeginPrintPdfReport(int workorderMasterID, CyvaNixObjectTypeEnum objectType, bool internalReport, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<string> callback)
        {
            BeginSendCommandBoxed<string>(NewCommand("PrintPdfReport").AddArgumentSimple<int>("workorderMasterID", workorderMasterID).AddArgument<CyvaNixObjectTypeEnum>("objectType", objectType).AddArgumentSimple<bool>("internalReport", internalReport), errorhandler, callback);
        }

        /// <summary>
        /// Sends the WorkOrderMobile under "workOrderMobile" like the other work-order commands;
        /// only the command name differs.
        /// </summary>
        public void BeginRejectHelpDesk(WorkOrderMobile workOrderMobile, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("RejectHelpDesk").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile), errorhandler, callback);
        }

        public void BeginSendMessageForWorkOrder(WorkOrderMobile workOrderMobile, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("SendMessageForWorkOrder").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile), errorhandler, callback);
        }

        public void BeginStartHelpDesk(WorkOrderMobile workOrderMobile, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("StartHelpDesk").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile), errorhandler, callback);
        }

        /// <summary>
        /// This call and the two below send their payloads under the same argument name "request",
        /// each with a different payload type.
        /// </summary>
        public void BeginSubmitHelpDeskMobile(HelpDeskMobile request, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("SubmitHelpDeskMobile").AddArgument<HelpDeskMobile>("request", request), errorhandler, callback);
        }

        /// <summary>
        /// Payload type HelpDeskServiceRequest under the argument name "request".
        /// </summary>
        public void BeginSubmitServiceRequest(HelpDeskServiceRequest request, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("SubmitServiceRequest").AddArgument<HelpDeskServiceRequest>("request", request), errorhandler, callback);
        }

        /// <summary>
        /// Sends a TicketMobile as "request", whereas BeginUpdateTicket and BeginDeleteTicket send
        /// the same type as "helpDesk".
        /// </summary>
        public void BeginSubmitTicketMobile(TicketMobile request, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("SubmitTicketMobile").AddArgument<TicketMobile>("request", request), errorhandler, callback);
        }

        /// <summary>
        /// Sends the AssetMobile object whole; callback receives a bool.
        /// </summary>
        public void BeginUpdateAsset(AssetMobile assetMobile, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("UpdateAsset").AddArgument<AssetMobile>("assetMobile", assetMobile), errorhandler, callback);
        }

        /// <summary>
        /// Sends one BuildingInfo, the element type returned in lists by
        /// BeginGetBuildingsForHelpDesk.
        /// </summary>
        public void BeginUpdateBuilding(BuildingInfo building, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("UpdateBuilding").AddArgument<BuildingInfo>("building", building), errorhandler, callback);
        }

        /// <summary>
        /// Payload name "measurementMobile"; result type bool.
        /// </summary>
        public void BeginUpdateEnergyMeasurement(MeasurementMobile measurementMobile, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("UpdateEnergyMeasurement").AddArgument<MeasurementMobile>("measurementMobile", measurementMobile), errorhandler, callback);
        }

        /// <summary>
        /// HelpDeskMobile sent as "helpDesk". BeginSubmitHelpDeskMobile sends the same type under
        /// "request".
        /// </summary>
        public void BeginUpdateHelpDesk(HelpDeskMobile helpDesk, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("UpdateHelpDesk").AddArgument<HelpDeskMobile>("helpDesk", helpDesk), errorhandler, callback);
        }

        /// <summary>
        /// The payload argument name is the short "imgReg", taken from the string literal rather
        /// than the type name.
        /// </summary>
        public void BeginUpdateImageRegistration(ImageRegistrationMobile imgReg, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("UpdateImageRegistration").AddArgument<ImageRegistrationMobile>("imgReg", imgReg), errorhandler, callback);
        }

        /// <summary>
        /// Sends a RoomMobile, the same type that BeginGetRoomMobile and BeginGetRoomUnrestricted
        /// deliver.
        /// </summary>
        public void BeginUpdateRoom(RoomMobile roomMobile, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("UpdateRoom").AddArgument<RoomMobile>("roomMobile", roomMobile), errorhandler, callback);
        }

        /// <summary>
        /// TicketMobile under the name "helpDesk", the same name and type as BeginDeleteTicket.
        /// </summary>
        public void BeginUpdateTicket(TicketMobile helpDesk, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("UpdateTicket").AddArgument<TicketMobile>("helpDesk", helpDesk), errorhandler, callback);
        }

        /// <summary>
        /// Last of the Begin methods: the WorkOrderMobile payload under "workOrderMobile", with a
        /// bool result.
        /// </summary>
        public void BeginUpdateWorkOrder(WorkOrderMobile workOrderMobile, Action<Exception, System.Xml.Linq.XElement> errorhandler, Action<bool> callback)
        {
            BeginSendCommandBoxed<bool>(NewCommand("UpdateWorkOrder").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile), errorhandler, callback);
        }

        /// <summary>
        /// Shows the pattern every Async method follows: the same command name and arguments as its
        /// Begin twin, awaited through SendCommandXmlAsync instead of a callback. Any exception
        /// raised while sending is captured by the async method and rethrown to whoever awaits the
        /// returned Task, so there is no separate error handler.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> AddInformationForWorkOrderAsync(WorkOrderMobile workOrderMobile)
        {
            var result = await SendCommandXmlAsync(NewCommand("AddInformationForWorkOrder").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile));
            // GetValue receives the target type, the name "Value", the serializer's DB-null marker
            // and the reply, with "Response" as the final argument. Its object result is unboxed
            // to bool, so a null or a boxed non-bool there makes the cast throw instead of
            // returning false.
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Async twin of BeginAddTimeConsumptionForWorkOrder; the bool result is unboxed in the
        /// same way, with the same exceptions on null or a mismatched type.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> AddTimeConsumptionForWorkOrderAsync(TimeConsumptionMobile timeConsumptionMobile)
        {
            var result = await SendCommandXmlAsync(NewCommand("AddTimeConsumptionForWorkOrder").AddArgument<TimeConsumptionMobile>("timeConsumptionMobile", timeConsumptionMobile));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<bool> AssignToEmployeeForWorkOrderAsync(WorkOrderMobile workOrderMobile)
        {
            var result = await SendCommandXmlAsync(NewCommand("AssignToEmployeeForWorkOrder").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Sends fileName and then fileBytes, like the Begin version. The whole byte array is added
        /// to the command before the await, so the payload is held in the builder until the send
        /// completes.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> BackupFileAsync(string fileName, byte[] fileBytes)
        {
            var result = await SendCommandXmlAsync(NewCommand("BackupFile").AddArgumentSimple("fileName", fileName).AddArgument<byte[]>("fileBytes", fileBytes));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// A reference-type result: if GetValue returns null the cast passes it through, and the
        /// caller receives a null AssetReport rather than an exception.
        /// </summary>
        public async System.Threading.Tasks.Task<AssetReport> CheckAssetLinkAsync(int BIM_BuildingBaseID, int elementID)
        {
            var result = await SendCommandXmlAsync(NewCommand("CheckAssetLink").AddArgumentSimple<int>("BIM_BuildingBaseID", BIM_BuildingBaseID).AddArgumentSimple<int>("elementID", elementID));
            return (AssetReport)serializer.GetValue(typeof(AssetReport), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The result is unboxed to int, so GetValue must yield a boxed Int32 exactly. A boxed
        /// long, or a null, would make the cast throw.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CheckAssetLinkMasterIDAsync(int selectedBuilding, int bimInstanceID)
        {
            var result = await SendCommandXmlAsync(NewCommand("CheckAssetLinkMasterID").AddArgumentSimple<int>("selectedBuilding", selectedBuilding).AddArgumentSimple<int>("bimInstanceID", bimInstanceID));
            return (int)serializer.GetValue(typeof(int), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The cast to BIMCheckResult passes null through; any other object type makes it throw
        /// InvalidCastException.
        /// </summary>
        public async System.Threading.Tasks.Task<BIMCheckResult> CheckBIMElementIDAsync(int BIM_BuildingBaseID, int elementID)
        {
            var result = await SendCommandXmlAsync(NewCommand("CheckBIMElementID").AddArgumentSimple<int>("BIM_BuildingBaseID", BIM_BuildingBaseID).AddArgumentSimple<int>("elementID", elementID));
            return (BIMCheckResult)serializer.GetValue(typeof(BIMCheckResult), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Sends only version and requestInfo; the reply is cast to UserMobile.
        /// </summary>
        public async System.Threading.Tasks.Task<UserMobile> CheckUserRightsAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("CheckUserRights"));
            return (UserMobile)serializer.GetValue(typeof(UserMobile), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Unboxing to VersionStatusEnum accepts a boxed value of that enum or of its underlying
        /// integral type. A null or any other boxed type makes the cast throw.
        /// </summary>
        public async System.Threading.Tasks.Task<VersionStatusEnum> CheckVersionAsync(string version)
        {
            var result = await SendCommandXmlAsync(NewCommand("CheckVersion").AddArgumentSimple("version", version));
            return (VersionStatusEnum)serializer.GetValue(typeof(VersionStatusEnum), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Same "helpDesk" argument name for a TicketMobile as the Begin version; the bool result
        /// is unboxed.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> DeleteTicketAsync(TicketMobile helpDesk)
        {
            var result = await SendCommandXmlAsync(NewCommand("DeleteTicket").AddArgument<TicketMobile>("helpDesk", helpDesk));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Parameterless; the reply is cast to AssetCacheData, and null passes through to the
        /// caller.
        /// </summary>
        public async System.Threading.Tasks.Task<AssetCacheData> GetAssetCacheDataAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetAssetCacheData"));
            return (AssetCacheData)serializer.GetValue(typeof(AssetCacheData), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The result is cast to List&lt;AssetListItem&gt;. If GetValue returns null the caller
        /// receives null, not an empty list.
        /// </summary>
        public async System.Threading.Tasks.Task<List<AssetListItem>> GetAssetFolderListAsync(AssetFilter filter)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetAssetFolderList").AddArgument<AssetFilter>("filter", filter));
            return (List<AssetListItem>)serializer.GetValue(typeof(List<AssetListItem>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Same filter argument as GetAssetFolderListAsync; the reply is cast to
        /// List&lt;AssetFolder&gt;.
        /// </summary>
        public async System.Threading.Tasks.Task<List<AssetFolder>> GetAssetFoldersAsync(AssetFilter filter)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetAssetFolders").AddArgument<AssetFilter>("filter", filter));
            return (List<AssetFolder>)serializer.GetValue(typeof(List<AssetFolder>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Reads the same reply shape as CheckAssetLinkAsync, since both cast to AssetReport, but
        /// from a single masterID argument.
        /// </summary>
        public async System.Threading.Tasks.Task<AssetReport> GetAssetReportAsync(int masterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetAssetReport").AddArgumentSimple<int>("masterID", masterID));
            return (AssetReport)serializer.GetValue(typeof(AssetReport), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// One building id in; the reply is cast to BuildingPageInfo.
        /// </summary>
        public async System.Threading.Tasks.Task<BuildingPageInfo> GetBuildingPageInfoAsync(int buildingMasterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetBuildingPageInfo").AddArgumentSimple<int>("buildingMasterID", buildingMasterID));
            return (BuildingPageInfo)serializer.GetValue(typeof(BuildingPageInfo), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The reply is cast to PlacementResponse; a null result reaches the caller as null.
        /// </summary>
        public async System.Threading.Tasks.Task<PlacementResponse> GetBuildingPartPlacementAsync(int buildingPartMasterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetBuildingPartPlacement").AddArgumentSimple<int>("buildingPartMasterID", buildingPartMasterID));
            return (PlacementResponse)serializer.GetValue(typeof(PlacementResponse), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Arguments are chained in the same order as the Begin version, building then room, and
        /// the reply is cast to List&lt;AssetItem&gt;.
        /// </summary>
        public async System.Threading.Tasks.Task<List<AssetItem>> GetBuildingPartsAsync(int buildingMasterID, int roomMasterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetBuildingParts").AddArgumentSimple<int>("buildingMasterID", buildingMasterID).AddArgumentSimple<int>("roomMasterID", roomMasterID));
            return (List<AssetItem>)serializer.GetValue(typeof(List<AssetItem>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Shares BuildingReport with GetBuildingUnrestrictedAsync; only the command string
        /// separates them.
        /// </summary>
        public async System.Threading.Tasks.Task<BuildingReport> GetBuildingReportAsync(int masterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetBuildingReport").AddArgumentSimple<int>("masterID", masterID));
            return (BuildingReport)serializer.GetValue(typeof(BuildingReport), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Parameterless call whose reply is cast to the ResponseBuildings wrapper.
        /// </summary>
        public async System.Threading.Tasks.Task<ResponseBuildings> GetBuildingsAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetBuildings"));
            return (ResponseBuildings)serializer.GetValue(typeof(ResponseBuildings), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// regionId in; the result is cast to List&lt;BuildingInfo&gt;.
        /// </summary>
        public async System.Threading.Tasks.Task<List<BuildingInfo>> GetBuildingsForHelpDeskAsync(int regionId)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetBuildingsForHelpDesk").AddArgumentSimple<int>("regionId", regionId));
            return (List<BuildingInfo>)serializer.GetValue(typeof(List<BuildingInfo>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<BuildingReport> GetBuildingUnrestrictedAsync(int masterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetBuildingUnrestricted").AddArgumentSimple<int>("masterID", masterID));
            return (BuildingReport)serializer.GetValue(typeof(BuildingReport), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The reply is cast to MobileCyvaNixInstanceSettings; nothing but version and requestInfo
        /// is sent.
        /// </summary>
        public async System.Threading.Tasks.Task<MobileCyvaNixInstanceSettings> GetConfigSettingsAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetConfigSettings"));
            return (MobileCyvaNixInstanceSettings)serializer.GetValue(typeof(MobileCyvaNixInstanceSettings), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Parameterless; the reply is cast to MobileContactPersons.
        /// </summary>
        public async System.Threading.Tasks.Task<MobileContactPersons> GetContactPersonsAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetContactPersons"));
            return (MobileContactPersons)serializer.GetValue(typeof(MobileContactPersons), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Keeps the exact command string "GetCustomerData3" used by the Begin version; the result
        /// is cast to CustomerData.
        /// </summary>
        public async System.Threading.Tasks.Task<CustomerData> GetCustomerData3Async(int regionMasterId)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetCustomerData3").AddArgumentSimple<int>("regionMasterId", regionMasterId));
            return (CustomerData)serializer.GetValue(typeof(CustomerData), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// A string result: a null from GetValue is returned as null, not as an empty string.
        /// </summary>
        public async System.Threading.Tasks.Task<string> GetDescriptionTextAsync(PreventivePlanMobile mobilePlan)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetDescriptionText").AddArgument<PreventivePlanMobile>("mobilePlan", mobilePlan));
            return (string)serializer.GetValue(typeof(string), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The result is cast to List&lt;DrawingHierarchyItem&gt; for the given building id.
        /// </summary>
        public async System.Threading.Tasks.Task<List<DrawingHierarchyItem>> GetDrawingHierarchyForBuildingAsync(int buildingMasterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetDrawingHierarchyForBuilding").AddArgumentSimple<int>("buildingMasterID", buildingMasterID));
            return (List<DrawingHierarchyItem>)serializer.GetValue(typeof(List<DrawingHierarchyItem>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Singular drawing lookup; the result is cast to DrawingInfo.
        /// </summary>
        public async System.Threading.Tasks.Task<DrawingInfo> GetDrawingInfoAsync(int drawingMasterId)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetDrawingInfo").AddArgumentSimple<int>("drawingMasterId", drawingMasterId));
            return (DrawingInfo)serializer.GetValue(typeof(DrawingInfo), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Plural variant keyed by building id; the result is cast to List&lt;DrawingInfo&gt;.
        /// </summary>
        public async System.Threading.Tasks.Task<List<DrawingInfo>> GetDrawingInfosAsync(int buildingMasterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetDrawingInfos").AddArgumentSimple<int>("buildingMasterID", buildingMasterID));
            return (List<DrawingInfo>)serializer.GetValue(typeof(List<DrawingInfo>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Same cast as GetEstatesForRoomsAsync; only the command name differs.
        /// </summary>
        public async System.Threading.Tasks.Task<List<MobileEstate>> GetEstatesAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetEstates"));
            return (List<MobileEstate>)serializer.GetValue(typeof(List<MobileEstate>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<List<MobileEstate>> GetEstatesForRoomsAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetEstatesForRooms"));
            return (List<MobileEstate>)serializer.GetValue(typeof(List<MobileEstate>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The reply is cast to List&lt;FloorInfo&gt;; no filter argument is sent.
        /// </summary>
        public async System.Threading.Tasks.Task<List<FloorInfo>> GetFloorsAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetFloors"));
            return (List<FloorInfo>)serializer.GetValue(typeof(List<FloorInfo>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<List<LayerFieldMobile>> GetHelpDeskLayerConfigurationAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetHelpDeskLayerConfiguration"));
            return (List<LayerFieldMobile>)serializer.GetValue(typeof(List<LayerFieldMobile>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Returns the reply as a string; a null result passes through unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<string> GetLanguageAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetLanguage"));
            return (string)serializer.GetValue(typeof(string), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<ResponseLayerConfiguration> GetLayerConfigurationAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetLayerConfiguration"));
            return (ResponseLayerConfiguration)serializer.GetValue(typeof(ResponseLayerConfiguration), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Sends the int and then the enum under "type", and casts the reply to
        /// List&lt;LayerDataPair&gt;.
        /// </summary>
        public async System.Threading.Tasks.Task<List<LayerDataPair>> GetLayerDataForObjectAsync(int objectMasterId, CyvaNixObjectTypeEnum type)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetLayerDataForObject").AddArgumentSimple<int>("objectMasterId", objectMasterId).AddArgument<CyvaNixObjectTypeEnum>("type", type));
            return (List<LayerDataPair>)serializer.GetValue(typeof(List<LayerDataPair>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Keeps the lowercase f in "GetLayerfieldDataForObject", so the command string matches the
        /// Begin version; the reply is cast to List&lt;LayerFieldInstanceMobile&gt;.
        /// </summary>
        public async System.Threading.Tasks.Task<List<LayerFieldInstanceMobile>> GetLayerfieldDataForObjectAsync(int objectMasterId, CyvaNixObjectTypeEnum type)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetLayerfieldDataForObject").AddArgumentSimple<int>("objectMasterId", objectMasterId).AddArgument<CyvaNixObjectTypeEnum>("type", type));
            return (List<LayerFieldInstanceMobile>)serializer.GetValue(typeof(List<LayerFieldInstanceMobile>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<List<LotMobile>> GetLotsAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetLots"));
            return (List<LotMobile>)serializer.GetValue(typeof(List<LotMobile>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The object type travels as a plain int here too, matching the Begin version; the reply
        /// is cast to ObjectHistoryAndData.
        /// </summary>
        public async System.Threading.Tasks.Task<ObjectHistoryAndData> GetObjectHistoryAndDataAsync(int objectMasterID, int cyvaNixObjectType)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetObjectHistoryAndData").AddArgumentSimple<int>("objectMasterID", objectMasterID).AddArgumentSimple<int>("cyvaNixObjectType", cyvaNixObjectType));
            return (ObjectHistoryAndData)serializer.GetValue(typeof(ObjectHistoryAndData), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// objectType is sent before masterId, as in the Begin version; the reply is cast to
        /// ObjectInfo.
        /// </summary>
        public async System.Threading.Tasks.Task<ObjectInfo> GetObjectInfoAsync(int objectType, int masterId)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetObjectInfo").AddArgumentSimple<int>("objectType", objectType).AddArgumentSimple<int>("masterId", masterId));
            return (ObjectInfo)serializer.GetValue(typeof(ObjectInfo), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The reply is cast to ResponseOfflinePMFolder.
        /// </summary>
        public async System.Threading.Tasks.Task<ResponseOfflinePMFolder> GetOfflinePMFolderAsync(int folderID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetOfflinePMFolder").AddArgumentSimple<int>("folderID", folderID));
            return (ResponseOfflinePMFolder)serializer.GetValue(typeof(ResponseOfflinePMFolder), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<ResponseOrganisationStructure> GetOrganisationStructureAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetOrganisationStructure"));
            return (ResponseOrganisationStructure)serializer.GetValue(typeof(ResponseOrganisationStructure), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The enum is added before masterID, as in the Begin version, and the reply is cast to
        /// ResponsePMReport.
        /// </summary>
        public async System.Threading.Tasks.Task<ResponsePMReport> GetPMReportAsync(CyvaNixObjectTypeEnum objectType, int masterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetPMReport").AddArgument<CyvaNixObjectTypeEnum>("objectType", objectType).AddArgumentSimple<int>("masterID", masterID));
            return (ResponsePMReport)serializer.GetValue(typeof(ResponsePMReport), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<List<ProductListItem>> GetProductListAsync(ProductFilter filter)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetProductList").AddArgument<ProductFilter>("filter", filter));
            return (List<ProductListItem>)serializer.GetValue(typeof(List<ProductListItem>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Sends masterId and then the enum objectType; the reply is cast to QrScanResult.
        /// </summary>
        public async System.Threading.Tasks.Task<QrScanResult> GetQrScanResultAsync(int masterId, CyvaNixObjectTypeEnum objectType)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetQrScanResult").AddArgumentSimple<int>("masterId", masterId).AddArgument<CyvaNixObjectTypeEnum>("objectType", objectType));
            return (QrScanResult)serializer.GetValue(typeof(QrScanResult), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The result is unboxed to int; a null or a non-Int32 value from GetValue makes the cast
        /// throw.
        /// </summary>
        public async System.Threading.Tasks.Task<int> GetRegionIdFromHelpDeskIdAsync(string helpDeskId)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetRegionIdFromHelpDeskId").AddArgumentSimple("helpDeskId", helpDeskId));
            return (int)serializer.GetValue(typeof(int), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<AssetRelatedObjectsFolder> GetRelatedObjectsForAssetAsync(int masterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetRelatedObjectsForAsset").AddArgumentSimple<int>("masterID", masterID));
            return (AssetRelatedObjectsFolder)serializer.GetValue(typeof(AssetRelatedObjectsFolder), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The result is cast to RoomMobile, the type UpdateRoomAsync sends back.
        /// </summary>
        public async System.Threading.Tasks.Task<RoomMobile> GetRoomMobileAsync(int roomMasterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetRoomMobile").AddArgumentSimple<int>("roomMasterID", roomMasterID));
            return (RoomMobile)serializer.GetValue(typeof(RoomMobile), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<GetRoomPolygonMeshResult> GetRoomPolygonMeshAsync(int drawingMasterId)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetRoomPolygonMesh").AddArgumentSimple<int>("drawingMasterId", drawingMasterId));
            return (GetRoomPolygonMeshResult)serializer.GetValue(typeof(GetRoomPolygonMeshResult), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<RoomReport> GetRoomReportAsync(int masterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetRoomReport").AddArgumentSimple<int>("masterID", masterID));
            return (RoomReport)serializer.GetValue(typeof(RoomReport), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Same four-int argument order as the Begin version: for (3, 17, 42, 0) it sends estate 3,
        /// building 17, floor 42, page 0. The reply is cast to RoomsResponse.
        /// </summary>
        public async System.Threading.Tasks.Task<RoomsResponse> GetRoomResponseForPlacementAsync(int estateMasterId, int buildingMasterId, int floorMasterId, int pageNumber)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetRoomResponseForPlacement").AddArgumentSimple<int>("estateMasterId", estateMasterId).AddArgumentSimple<int>("buildingMasterId", buildingMasterId).AddArgumentSimple<int>("floorMasterId", floorMasterId).AddArgumentSimple<int>("pageNumber", pageNumber));
            return (RoomsResponse)serializer.GetValue(typeof(RoomsResponse), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// HelpDesk-suffixed twin of the method above, with identical arguments and the same
        /// RoomsResponse cast.
        /// </summary>
        public async System.Threading.Tasks.Task<RoomsResponse> GetRoomResponseForPlacementHelpDeskAsync(int estateMasterId, int buildingMasterId, int floorMasterId, int pageNumber)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetRoomResponseForPlacementHelpDesk").AddArgumentSimple<int>("estateMasterId", estateMasterId).AddArgumentSimple<int>("buildingMasterId", buildingMasterId).AddArgumentSimple<int>("floorMasterId", floorMasterId).AddArgumentSimple<int>("pageNumber", pageNumber));
            return (RoomsResponse)serializer.GetValue(typeof(RoomsResponse), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The page number is forwarded without validation; the reply is cast to GetRoomsResponse.
        /// </summary>
        public async System.Threading.Tasks.Task<GetRoomsResponse> GetRoomsAsync(int pageNumber)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetRooms").AddArgumentSimple<int>("pageNumber", pageNumber));
            return (GetRoomsResponse)serializer.GetValue(typeof(GetRoomsResponse), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<RoomMobile> GetRoomUnrestrictedAsync(int masterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetRoomUnrestricted").AddArgumentSimple<int>("masterID", masterID));
            return (RoomMobile)serializer.GetValue(typeof(RoomMobile), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Two ids in, building before room; the reply is cast to SelectableEntryResponse.
        /// </summary>
        public async System.Threading.Tasks.Task<SelectableEntryResponse> GetSelectableBuildingPartListAsync(int buildingMasterID, int roomMasterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetSelectableBuildingPartList").AddArgumentSimple<int>("buildingMasterID", buildingMasterID).AddArgumentSimple<int>("roomMasterID", roomMasterID));
            return (SelectableEntryResponse)serializer.GetValue(typeof(SelectableEntryResponse), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<SelectableEntryResponse> GetSelectableRoomListAsync(int buildingMasterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetSelectableRoomList").AddArgumentSimple<int>("buildingMasterID", buildingMasterID));
            return (SelectableEntryResponse)serializer.GetValue(typeof(SelectableEntryResponse), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// One of three methods casting to List&lt;SignPosition&gt;; this one sends no extra
        /// argument.
        /// </summary>
        public async System.Threading.Tasks.Task<List<SignPosition>> GetSignPositionsAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetSignPositions"));
            return (List<SignPosition>)serializer.GetValue(typeof(List<SignPosition>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Adds "floorMasterID" and casts the reply to List&lt;SignPosition&gt;.
        /// </summary>
        public async System.Threading.Tasks.Task<List<SignPosition>> GetSignPositionsForFloorAsync(int floorMasterID)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetSignPositionsForFloor").AddArgumentSimple<int>("floorMasterID", floorMasterID));
            return (List<SignPosition>)serializer.GetValue(typeof(List<SignPosition>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<List<SignPosition>> GetSignPositionsForGPSAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetSignPositionsForGPS"));
            return (List<SignPosition>)serializer.GetValue(typeof(List<SignPosition>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Unboxes the reply to int; the cast throws if GetValue returns null or a different boxed
        /// numeric type.
        /// </summary>
        public async System.Threading.Tasks.Task<int> GetSiteIDAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetSiteID"));
            return (int)serializer.GetValue(typeof(int), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<List<TimeAccountMobile>> GetTimeAccountMobilesAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetTimeAccountMobiles"));
            return (List<TimeAccountMobile>)serializer.GetValue(typeof(List<TimeAccountMobile>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<List<TopicMobile>> GetTopicsAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetTopics"));
            return (List<TopicMobile>)serializer.GetValue(typeof(List<TopicMobile>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The reply is cast to List&lt;WorkOrderCompactItem&gt; for one folderId.
        /// </summary>
        public async System.Threading.Tasks.Task<List<WorkOrderCompactItem>> GetWorkOrderFolderAsync(int folderId)
        {
            var result = await SendCommandXmlAsync(NewCommand("GetWorkOrderFolder").AddArgumentSimple<int>("folderId", folderId));
            return (List<WorkOrderCompactItem>)serializer.GetValue(typeof(List<WorkOrderCompactItem>), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Parameterless; the reply is cast to WorkOrderFolders.
        /// </summary>
        public async System.Threading.Tasks.Task<WorkOrderFolders> GetWorkOrderFoldersAsync()
        {
            var result = await SendCommandXmlAsync(NewCommand("GetWorkOrderFolders"));
            return (WorkOrderFolders)serializer.GetValue(typeof(WorkOrderFolders), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Sends the error text as one string argument; any failure while sending is rethrown to
        /// the awaiting caller, since there is no error handler here.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> LogClientErrorAsync(string error)
        {
            var result = await SendCommandXmlAsync(NewCommand("LogClientError").AddArgumentSimple("error", error));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Sends email then password as simple arguments and casts the reply to UserMobile; a null
        /// reply reaches the caller as null.
        /// </summary>
        public async System.Threading.Tasks.Task<UserMobile> LoginAsync(string email, string password)
        {
            var result = await SendCommandXmlAsync(NewCommand("Login").AddArgumentSimple("email", email).AddArgumentSimple("password", password));
            return (UserMobile)serializer.GetValue(typeof(UserMobile), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Single-string login variant; its reply is cast to UserMobile like LoginAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<UserMobile> LoginWithIdAuthAsync(string idAuth)
        {
            var result = await SendCommandXmlAsync(NewCommand("LoginWithIdAuth").AddArgumentSimple("idAuth", idAuth));
            return (UserMobile)serializer.GetValue(typeof(UserMobile), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Sends the int and then the enum; the bool result is unboxed, so a null reply throws
        /// instead of reading as false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> PrepareReportAsync(int masterId, CyvaNixObjectTypeEnum objectType)
        {
            var result = await SendCommandXmlAsync(NewCommand("PrepareReport").AddArgumentSimple<int>("masterId", masterId).AddArgument<CyvaNixObjectTypeEnum>("objectType", objectType));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Three arguments in order: int, enum, then bool through AddArgumentSimple&lt;bool&gt;.
        /// The reply is returned as a string, and null passes through.
        /// </summary>
        public async System.Threading.Tasks.Task<string> PrintPdfReportAsync(int workorderMasterID, CyvaNixObjectTypeEnum objectType, bool internalReport)
        {
            var result = await SendCommandXmlAsync(NewCommand("PrintPdfReport").AddArgumentSimple<int>("workorderMasterID", workorderMasterID).AddArgument<CyvaNixObjectTypeEnum>("objectType", objectType).AddArgumentSimple<bool>("internalReport", internalReport));
            return (string)serializer.GetValue(typeof(string), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// WorkOrderMobile payload; the result is unboxed to bool.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> RejectHelpDeskAsync(WorkOrderMobile workOrderMobile)
        {
            var result = await SendCommandXmlAsync(NewCommand("RejectHelpDesk").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<bool> SendMessageForWorkOrderAsync(WorkOrderMobile workOrderMobile)
        {
            var result = await SendCommandXmlAsync(NewCommand("SendMessageForWorkOrder").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<bool> StartHelpDeskAsync(WorkOrderMobile workOrderMobile)
        {
            var result = await SendCommandXmlAsync(NewCommand("StartHelpDesk").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The HelpDeskMobile payload is sent under "request", and the bool result is unboxed.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SubmitHelpDeskMobileAsync(HelpDeskMobile request)
        {
            var result = await SendCommandXmlAsync(NewCommand("SubmitHelpDeskMobile").AddArgument<HelpDeskMobile>("request", request));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Sends a HelpDeskServiceRequest as "request"; a null or non-bool reply makes the cast
        /// throw.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SubmitServiceRequestAsync(HelpDeskServiceRequest request)
        {
            var result = await SendCommandXmlAsync(NewCommand("SubmitServiceRequest").AddArgument<HelpDeskServiceRequest>("request", request));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// TicketMobile under "request", unlike UpdateTicketAsync and DeleteTicketAsync, which use
        /// "helpDesk".
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SubmitTicketMobileAsync(TicketMobile request)
        {
            var result = await SendCommandXmlAsync(NewCommand("SubmitTicketMobile").AddArgument<TicketMobile>("request", request));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Sends the AssetMobile whole; the result is unboxed to bool.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UpdateAssetAsync(AssetMobile assetMobile)
        {
            var result = await SendCommandXmlAsync(NewCommand("UpdateAsset").AddArgument<AssetMobile>("assetMobile", assetMobile));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Sends one BuildingInfo; the result is unboxed to bool.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UpdateBuildingAsync(BuildingInfo building)
        {
            var result = await SendCommandXmlAsync(NewCommand("UpdateBuilding").AddArgument<BuildingInfo>("building", building));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<bool> UpdateEnergyMeasurementAsync(MeasurementMobile measurementMobile)
        {
            var result = await SendCommandXmlAsync(NewCommand("UpdateEnergyMeasurement").AddArgument<MeasurementMobile>("measurementMobile", measurementMobile));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// HelpDeskMobile under "helpDesk"; the result is unboxed to bool.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UpdateHelpDeskAsync(HelpDeskMobile helpDesk)
        {
            var result = await SendCommandXmlAsync(NewCommand("UpdateHelpDesk").AddArgument<HelpDeskMobile>("helpDesk", helpDesk));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// The argument is named "imgReg", as in the Begin version; the result is unboxed to bool.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UpdateImageRegistrationAsync(ImageRegistrationMobile imgReg)
        {
            var result = await SendCommandXmlAsync(NewCommand("UpdateImageRegistration").AddArgument<ImageRegistrationMobile>("imgReg", imgReg));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        public async System.Threading.Tasks.Task<bool> UpdateRoomAsync(RoomMobile roomMobile)
        {
            var result = await SendCommandXmlAsync(NewCommand("UpdateRoom").AddArgument<RoomMobile>("roomMobile", roomMobile));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// TicketMobile sent as "helpDesk"; the result is unboxed to bool, with the same exceptions
        /// on null or a mismatched type.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UpdateTicketAsync(TicketMobile helpDesk)
        {
            var result = await SendCommandXmlAsync(NewCommand("UpdateTicket").AddArgument<TicketMobile>("helpDesk", helpDesk));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }

        /// <summary>
        /// Last Async method: the same command and argument as BeginUpdateWorkOrder, with the bool
        /// result unboxed from GetValue's reply.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UpdateWorkOrderAsync(WorkOrderMobile workOrderMobile)
        {
            var result = await SendCommandXmlAsync(NewCommand("UpdateWorkOrder").AddArgument<WorkOrderMobile>("workOrderMobile", workOrderMobile));
            return (bool)serializer.GetValue(typeof(bool), "Value", Dalux.Shared.Xml.Serializer.GetDBNull(), result, "Response"); ;
        }
    }
}
