/*
 * Defines a layer field: its name, default value, unit, field type, whether it is obligatory, the
 * object type it applies to and its selectable values.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class LayerFieldMobile
	{
		public int MasterID { get; set; }
		public string Name { get; set; }
		public string DefaultValue { get; set; }
		public string UnitName { get; set; }
		public LayerFieldTypeEnum LayerFieldType { get; set; }
		public bool IsObligatory { get; set; }
		public CyvaNixObjectTypeEnum ObjectType { get; set; }
		public List<LayerFieldValueMobile> LayerFieldValues { get; set; }
	}
}
