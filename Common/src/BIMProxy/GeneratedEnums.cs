namespace BIMProxy
{

	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]  // [GeneratedCode] If real code has lowercase items then this attribute has to be applied to the items instead of class
	public enum ApplicationTypeEnum
	{
		Unknown = 0,
		CalbedexQA = 1,
		CalbedexBV = 2,
		CyvaNix = 3,
		CalbedexBP = 4,
		CalbedexFreeBIM = 5
	}
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]  // [GeneratedCode] If real code has lowercase items then this attribute has to be applied to the items instead of class
	public enum ViewBuildingModelStatusEnum
	{
		Empty = 1,
		Waiting = 2,
		Processing = 3,
		Failed = 4,
		Ready = 5
	}
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]  // [GeneratedCode] If real code has lowercase items then this attribute has to be applied to the items instead of class
	public enum BuildingConstructionTypeEnum
	{
		Building = 0,
		Road = 1
	}
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]  // [GeneratedCode] If real code has lowercase items then this attribute has to be applied to the items instead of class
	public enum BuildingStatusEnum
	{
		InvalidValue = 0,
		Empty = 1,
		ProcessingModels = 2,
		ProcessingPreview = 3,
		AwaitingAcceptance = 4,
		ProcessingFull = 5,
		Failed = 6,
		Ready = 7
	}
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]  // [GeneratedCode] If real code has lowercase items then this attribute has to be applied to the items instead of class
	public enum DrawingHierarchyTypeEnum
	{
		Building = 0,
		Level = 1,
		Drawing = 2,
		Grouping = 3,
		LevelCut = 4,
		Infrastructure = 5
	}
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]  // [GeneratedCode] If real code has lowercase items then this attribute has to be applied to the items instead of class
	public enum ViewElementViewElementReferenceReferenceTypeEnum
	{
		Document = 1,
		Classification = 2,
		Library = 3
	}
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]  // [GeneratedCode] If real code has lowercase items then this attribute has to be applied to the items instead of class
	public enum LogActivityTypeEnum
	{
		Invalid = 0,
		Other = 1,
		Create = 2,
		Delete = 3,
		Update = 4,
		Upload = 5,
		Ready = 6
	}
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]  // [GeneratedCode] If real code has lowercase items then this attribute has to be applied to the items instead of class
	public enum DrawingTypeEnum
	{
		Drawing = 0,
		FloorPlan = 1,
		CeilingPlan = 2,
		EngineeringPlan = 3,
		AreaPlan = 4,
		Elevation = 5,
		Section = 20,
		Detail = 21,
		Sheet = 30
	}
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]  // [GeneratedCode] If real code has lowercase items then this attribute has to be applied to the items instead of class
	public enum FileTypeEnum
	{
		Revit = 1,
		DWG = 2,
		Image = 3,
		IFC = 4,
		Paper = 5,
		ArchiCAD = 6
	}
}
