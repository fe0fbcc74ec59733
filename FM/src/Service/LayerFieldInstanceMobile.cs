/*
 * One layer field's value: the field ID, an optional chosen value ID and the text value.
 */
namespace FM.Service
{
	public class LayerFieldInstanceMobile
	{
		public int LayerFieldMasterID { get; set; }
		public int? LayerFieldValueMasterID { get; set; }
		public string Value { get; set; }
	}
}
